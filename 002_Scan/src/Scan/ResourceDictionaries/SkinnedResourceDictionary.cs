/*
 * A WPF resource dictionary that keeps one URI per skin and loads only the one matching App.Skin
 * as its Source. Setting either URI property re-runs UpdateSource, so the dictionary follows
 * whichever source is assigned for the current skin.
 */
using Scan;
using Scan.DataTypes.Enums;
using System;
using System.Windows;

namespace Scan.ResourceDictionaries
{
    public class SkinnedResourceDictionary : ResourceDictionary
    {
        private Uri? lorbevikSource;
        public Uri? LorbevikSource
        {
            get => lorbevikSource;
            set
            {
                lorbevikSource = value;
                UpdateSource();
            }
        }

        private Uri? belmetorSource;
        public Uri? BelmetorSource
        {
            get => belmetorSource;
            set
            {
                belmetorSource = value;
                UpdateSource();
            }
        }

        private Uri? GetCurrentSource()
        {
            return App.Skin switch
            {
                SkinType.Lorbevik => LorbevikSource,
                SkinType.Belmetor => BelmetorSource,
                _ => null,
            };
        }

        public void UpdateSource()
        {
            Uri? currentSource = GetCurrentSource();

            // A null URI, from a skin with no source assigned or an unknown skin, leaves Source as
            // it is, and the inequality check skips reassigning an identical URI.
            if (currentSource != null && Source != currentSource)
            {
                Source = currentSource;
            }
        }
    }
}
