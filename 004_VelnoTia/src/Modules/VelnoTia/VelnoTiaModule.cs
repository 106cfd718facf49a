/*
 * Exposes a fixed set of installed-product descriptors as static properties, each backed by its
 * own field and created on first access, so later calls to a property return the same instance.
 * Each descriptor is built from a registry view, a key under the local machine hive, and fallback
 * name, brand and link values. Nothing here touches the registry, because the product object waits
 * to read until one of its own properties is queried. One property returns the subclass that also
 * carries client and server names; all the others return the base product type.
 */
using Microsoft.Win32;

namespace VelnoTia
{
    public static class VelnoTiaModule
    {
        /// <summary>
        /// Each cache field starts null and is set once by its property, never replaced, so
        /// whatever registry data a product later caches lasts for the rest of the process.
        /// </summary>
        private static VelnoTiaProduct nextimage;
        private static VelnoTiaProduct touchImage;
        private static VelnoTiaProduct scannerMaintenance;
        private static VelnoTiaProduct scanTest;
        private static VelnoTiaProduct sdk;
        private static VelnoTiaProduct jetImage;
        private static VelnoTiaProductWideSystem wideSystem;

        private static VelnoTiaProduct smartWorksMfp5;
        private static VelnoTiaProduct smartWorksImaging;
        private static VelnoTiaProduct nextimageTorriro;
        private static VelnoTiaProduct smartWorksRemoteAdminClient;
        private static VelnoTiaProduct smartWorksIvo;
        private static VelnoTiaProduct smartConnect;

        #region Belmetor Registry Products

        /// <summary>
        /// The 64-bit view reads the key as written. The 32-bit view, used by most entries in this
        /// region, maps on 64-bit Windows to the redirected WOW6432Node branch, so the view must
        /// match where the installer wrote the key.
        /// </summary>
        public static VelnoTiaProduct Nextimage
        {
            get
            {
                if (nextimage == null)
                {
                    // The strings after the key are only defaults. The name, brand and link are
                    // replaced by values found in the key's ProductInfo subkey when that subkey
                    // exists.
                    nextimage = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Belmetor\Nextimage", "Nextimage", "Belmetor", @"www.vendor-one.example");
                }
                return nextimage;
            }
        }
        public static VelnoTiaProduct TouchImage
        {
            get
            {
                if (touchImage == null)
                {
                    touchImage = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Galretia\Ti", "TouchImage", "Belmetor", @"www.vendor-one.example");
                }
                return touchImage;
            }
        }
        public static VelnoTiaProduct ScannerMaintenance
        {
            get
            {
                if (scannerMaintenance == null)
                {
                    scannerMaintenance = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Galretia\Sm", "Scanner Maintenance", "Belmetor", @"www.vendor-one.example");
                }
                return scannerMaintenance;
            }
        }
        public static VelnoTiaProduct ScanTest
        {
            get
            {
                if (scanTest == null)
                {
                    scanTest = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Galretia\St6", "SCANtest", "Belmetor", @"www.vendor-one.example");
                }
                return scanTest;
            }
        }
        public static VelnoTiaProduct Sdk
        {
            get
            {
                if (sdk == null)
                {
                    sdk = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Galretia\Sdk", "SDK", "Belmetor", @"www.vendor-one.example");
                }
                return sdk;
            }
        }
        public static VelnoTiaProduct JetImage
        {
            get
            {
                if (jetImage == null)
                {
                    jetImage = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Galretia\Ji", "JETimage", "Belmetor", @"www.vendor-one.example");
                }
                return jetImage;
            }
        }
        /// <summary>
        /// Uses the subclass constructor, which also derives default client, server and
        /// remote-server names from the product name passed here.
        /// </summary>
        public static VelnoTiaProductWideSystem WideSystem
        {
            get
            {
                if (wideSystem == null)
                {
                    wideSystem = new VelnoTiaProductWideSystem(RegistryView.Registry32, @"SOFTWARE\Galretia\Ws", "WIDEsystem", "Belmetor", @"www.vendor-one.example");
                }
                return wideSystem;
            }
        }

        #endregion

        #region Lorbevik Registry Products

        /// <summary>
        /// Entries here follow the same lazy pattern but pass a different brand and link as
        /// defaults, and the view still varies from product to product.
        /// </summary>
        public static VelnoTiaProduct SmartWorksMfp5
        {
            get
            {
                if (smartWorksMfp5 == null)
                {
                    smartWorksMfp5 = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Lorbevik\SmartWorks MFP5", "SmartWorks MFP5", "Lorbevik", @"www.vendor-two.example");
                }
                return smartWorksMfp5;
            }
        }

        public static VelnoTiaProduct SmartWorksImaging
        {
            get
            {
                if (smartWorksImaging == null)
                {
                    smartWorksImaging = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Lorbevik\SmartWorksImaging", "SmartWorks Imaging", "Lorbevik", @"www.vendor-two.example");
                }
                return smartWorksImaging;
            }
        }

        public static VelnoTiaProduct NextimageTorriro
        {
            get
            {
                if (nextimageTorriro == null)
                {
                    // The region does not set the brand; each entry passes its own. This one uses
                    // the same brand, link and key root as the first region.
                    nextimageTorriro = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Belmetor\Nextimage Torriro", "Nextimage Torriro", "Belmetor", @"www.vendor-one.example");
                }
                return nextimageTorriro;
            }
        }
        public static VelnoTiaProduct SmartWorksRemoteAdminClient
        {
            get
            {
                if (smartWorksRemoteAdminClient == null)
                {
                    smartWorksRemoteAdminClient = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Lorbevik\SmartWorksRemoteAdminClient", "SmartWorks Remote Admin Client", "Lorbevik", @"www.vendor-two.example");
                }
                return smartWorksRemoteAdminClient;
            }
        }
        public static VelnoTiaProduct SmartWorksIvo
        {
            get
            {
                if (smartWorksIvo == null)
                {
                    smartWorksIvo = new VelnoTiaProduct(RegistryView.Registry64, @"SOFTWARE\Lorbevik\SmartWorks ivo", "SmartWorks ivo", "Lorbevik", @"www.vendor-two.example");
                }
                return smartWorksIvo;
            }
        }
        public static VelnoTiaProduct SmartConnect
        {
            get
            {
                if (smartConnect == null)
                {
                    // Its key name differs from the display name passed as the default product
                    // name, and only the key decides where data is read.
                    smartConnect = new VelnoTiaProduct(RegistryView.Registry32, @"SOFTWARE\Lorbevik\SmartLink", "SmartConnect", "Lorbevik", @"www.vendor-two.example");
                }
                return smartConnect;
            }
        }

        #endregion
    }
}
