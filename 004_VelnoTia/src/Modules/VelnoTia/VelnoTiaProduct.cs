/*
 * Describes one installed product by lazily reading two registry keys under the local machine
 * hive: the base key for the install path, and its ProductInfo subkey for name, brand, build,
 * link, OEM code and version. The defaults given to the constructor are returned unchanged when a
 * key or value is missing or the process is not on Windows. Each key is read at most once per
 * instance, on the first access to a property that depends on it. The protected reader is virtual,
 * so a subclass can take extra values from the same ProductInfo read.
 */
using System;
using Microsoft.Win32;
using GalretiaLog;

namespace VelnoTia
{
    public class VelnoTiaProduct
    {
        public enum OemId { Belmetor, HP, Ixvera, Gartedor, Ralvirix, BelmetorEmbedded, Lorbevik, Canon, Dornenex };

        /// <summary>
        /// Each flag is set after the first read attempt whether or not the key existed, so a
        /// missing key is never looked up again and later registry changes are not seen by this
        /// instance.
        /// </summary>
        private bool productBaseRead;
        private bool productInfoRead;

        private readonly RegistryView registryView;
        private readonly string keyProductBase;
        private readonly string keyProductInfo;

        // ProductBase Values
        private string path;

        // ProductInfo Values
        private bool productExists;
        private string brand;
        private string product;
        private string installBuild;
        private string link;
        private int oem;
        private string version;

        /// <summary>
        /// Stores defaults only. Assigning through the private setters writes the fields directly
        /// and does not start a ProductInfo read.
        /// </summary>
        internal VelnoTiaProduct(RegistryView view, string key, string product, string brand, string url)
        {
            registryView = view;
            keyProductBase = key;
            keyProductInfo = keyProductBase + @"\ProductInfo";

            path = null;

            Product = product;
            Brand = brand;
            installBuild = "0";
            Link = url;
            // The default code is 0, which the Oem property maps back to the same enum member.
            oem = (int)OemId.Belmetor;
            version = "0.0.0";
        }

        /// <summary>
        /// Opens HKLM in the configured view, then the subkey, and runs the action only when the
        /// subkey exists, returning true. It returns false when the subkey is absent or the process
        /// is not on Windows, which leaves the fields at their defaults. Both keys are disposed
        /// when the block ends, so the action must not keep the key.
        /// </summary>
        private bool ReadRegistry(String subKey, Action<RegistryKey> action)
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }
            using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                using (RegistryKey regKey = localKey.OpenSubKey(subKey))
                {
                    if (regKey == null)
                    {
                        return false;
                    }
                    action(regKey);
                    return true;
                }
            }
        }

        private void ReadBaseIfNecessary()
        {
            if (productBaseRead)
            {
                return;
            }
            ReadRegistry(keyProductBase, ReadBase);
            productBaseRead = true;
        }


        private void ReadBase(RegistryKey regKey)
        {
            path = (string)regKey.GetValue("Path", path);
        }

        public string Path
        {
            get
            {
                ReadBaseIfNecessary();
                return path;
            }
        }

        protected void ReadProductInfoIfNecessary()
        {
            if (productInfoRead)
            {
                return;
            }
            // The flag records whether the ProductInfo subkey could be opened, not whether any
            // value was present, so a key with no values still yields true.
            productExists = ReadRegistry(keyProductInfo, ReadProductInfo);
            productInfoRead = true;
        }

        /// <summary>
        /// GetValue falls back to the current field, so values that are absent keep their defaults.
        /// Every cast expects a string except Oem, which must be stored as a 32-bit DWORD to unbox
        /// to int.
        /// </summary>
        protected virtual void ReadProductInfo(RegistryKey regKey)
        {
            brand = (string)regKey.GetValue("BrandName", brand);
            product = (string)regKey.GetValue("Name", product);
            installBuild = (string)regKey.GetValue("InstallBuild", installBuild);
            link = (string)regKey.GetValue("Link", link);
            oem = (int)regKey.GetValue("Oem", oem);
            version = (string)regKey.GetValue("Version", version);
        }

        public bool ProductExists
        {
            get
            {
                ReadProductInfoIfNecessary();
                return productExists;
            }
        }
        public string Brand
        {
            get
            {
                ReadProductInfoIfNecessary();
                return brand;
            }

            private set
            {
                brand = value;
            }
        }
        public string Product
        {
            get
            {
                ReadProductInfoIfNecessary();
                return product;
            }

            private set
            {
                product = value;
            }
        }
        public string InstallBuild
        {
            get
            {
                ReadProductInfoIfNecessary();
                return installBuild;
            }
        }
        public string Link
        {
            get
            {
                ReadProductInfoIfNecessary();
                return link;
            }

            set
            {
                link = value;
            }
        }
        public OemId Oem
        {
            get
            {
                ReadProductInfoIfNecessary();
                OemId res;
                // Registry codes are not the enum ordinals. A stored 1 gives the third declared
                // member and a stored 2 the second, and the codes jump from 5 to 10. Any code not
                // listed, such as 7, is logged as an error and falls back to the code-0 member.
                switch (oem)
                {
                    case 0:
                        res = OemId.Belmetor;
                        break;
                    case 1:
                        res = OemId.Ixvera;
                        break;
                    case 2:
                        res = OemId.HP;
                        break;
                    case 3:
                        res = OemId.Gartedor;
                        break;
                    case 4:
                        res = OemId.Ralvirix;
                        break;
                    case 5:
                        res = OemId.BelmetorEmbedded;
                        break;
                    case 10:
                        res = OemId.Lorbevik;
                        break;
                    case 11:
                        res = OemId.Canon;
                        break;
                    case 12:
                        res = OemId.Dornenex;
                        break;
                    default:
                        Log.WriteLine(Log.Level.Err, "Invalid OEM");
                        res = OemId.Belmetor;
                        break;
                }
                return res;
            }
        }
        public string Version
        {
            get
            {
                ReadProductInfoIfNecessary();
                return version;
            }
        }
    }
}
