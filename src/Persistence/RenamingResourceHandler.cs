using Managers;
using EV3Programs.Representation;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Model;

namespace Persistence
{
    /// <summary>
    /// This class handles the filenames of sound and image resources. Since EV3 used a FAT16
    /// context they have a maximum length of 24 including a possible file ending.
    /// 
    /// It also checks for possible duplicates and assignes new unique names. This is especially
    /// important for native sound and image files. 
    /// 
    /// Implements the <see cref="IResourceRenamer"/>.
    /// </summary>
    public class RenamingResourceHandler : IResourceRenamer
    {
        /// <summary>
        /// Every generated name, including a " n" suffix, must fit within this length.
        /// </summary>
        private const int MaxNameLength = 24;   // FAT16 file name limit

        /// <summary>
        /// Key is the unique name handed out, value is the name that was requested.
        /// </summary>
        public Dictionary<String, String> ResourceRenameDic;
        public Dictionary<String, Byte[]> ResourceDataDic;
        public Dictionary<String, Byte[]> StockImages;

        private bool checkStock;

        ///<summary>
        /// Creates a RenamingResourceHandler.
        /// This adds endings and checks duplicates.
        /// </summary>
        /// <param name="checkStock">Should a resource be renamed if there is a stock resource with the same name (images!)?</param>
        public RenamingResourceHandler( bool checkStock = true)
        {
            this.checkStock = checkStock;
            ResourceRenameDic = new Dictionary<String, String>();
            ResourceDataDic = new Dictionary<String, Byte[]>();
            StockImages = new Dictionary<string, byte[]>();
        }

        /// <summary>
        /// The first data added under a name wins, and later duplicates are ignored.
        /// </summary>
        public void AddImage(string name, byte[] imageData)
        {
            if (!StockImages.ContainsKey(name))
            {
                StockImages.Add(name, imageData);
            }
        }

        /// <summary>
        /// Throws if the unique name is already in ResourceDataDic. It also throws when
        /// FindUniqueName returns null, because a dictionary key cannot be null.
        /// </summary>
        public string DetermineSoundFileName(string name, byte[] soundData)
        {
            var uniqueName = AddResource( name );

            ResourceDataDic.Add(uniqueName, soundData);

            return uniqueName;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that this handler did not hand out.
        /// </summary>
        public string FindName(string newName)
        {
            return ResourceRenameDic[newName];
        }

        private string AddResource(string Name)
        {
            var uniqueName = FindUniqueName(Name);

            ResourceRenameDic.Add(uniqueName, Name);

            return uniqueName;
        }

        /// <summary>
        /// Returns null when no suffixed name fits into MaxNameLength.
        /// </summary>
        private string FindUniqueName(string resourceName)
        {
            int i = 1;
            bool nameFound = false;

            // A trailing " <digits>" is stripped so that suffixes do not pile up. For example,
            // "Hello 2" restarts the search from "Hello".
            var regex = new Regex(@"\s(\d+)$");
            var match = regex.Match(resourceName);
            if (!String.IsNullOrEmpty(match.Value))
            {
                resourceName = resourceName.Remove(resourceName.Length - match.Value.Length, match.Value.Length);
            }

            // Two characters are reserved for " 1". For example, a 30-character name is cut to
            // 22 characters.
            var extraNeededChars = resourceName.Length + 2 - MaxNameLength;
            if (extraNeededChars > 0)
            {
                resourceName = resourceName.Remove(MaxNameLength - 2, extraNeededChars);
            }

            var newName = resourceName;

            // Make name unique
            while (!nameFound)
            {
                // The stock check depends on checkStock. Only stock sound names are checked, even
                // for images.
                if (this.ResourceRenameDic.ContainsKey(newName) ||
                   (checkStock && AppManager.Instance.EV3ResourcesManager.IsStockSoundName(newName)))
                {
                    // Suffixes are always added to the stripped or trimmed base, never to the
                    // previous attempt. With 22 characters left, " 10" and higher are too long, so
                    // the search gives up after " 9".
                    newName = GetNameWithSuffix(resourceName, i++);
                    if (String.IsNullOrEmpty(newName))
                        return null;
                }
                else
                {
                    nameFound = true;
                }
            }

            return newName;
        }

        private string GetNameWithSuffix(string resourceName, int index)
        {
            var nameEnding = " " + index;

            var fullName = resourceName + nameEnding;

            if (fullName.Length > MaxNameLength)
            {
                return null;
            }

            return fullName;
        }
    }
}
