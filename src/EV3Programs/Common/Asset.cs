using System;

namespace EV3Programs.Common
{
    /// <summary>
    /// A file-independent type and name of an asset.
    /// 
    /// The type of an asset is represented by its file extension. Supported are:
    /// 
    /// .rsf: sound files
    /// .rgf: image files
    /// 
    /// This provides no semantics and is only intended for type-safe, equatable, orderable
    /// asset names.
    /// 
    /// When serialized to disk, assets are always relative to a specific base directory.
    /// </summary>
    public struct Asset : IEquatable<Asset>
    {
        public readonly AssetType type;
        public readonly string fileName; // without file extension

        public Asset(AssetType type, string fileName)
        {
            this.type = type;
            this.fileName = fileName;
        }

        public bool Equals(Asset other)
        {
            // Equality compares fileName case-sensitively, so "Beep" and "beep" count as different
            // assets.
            return fileName == other.fileName && type == other.type;
        }

        public override int GetHashCode()
        {
            // The type is weighted by 128 so that equal names of different types usually hash
            // apart. A null fileName throws here, though Equals accepts it.
            return fileName.GetHashCode() + 128 * (int)type;
        }

        public override string ToString()
        {
            return "Asset(" + type + " '" + fileName + "')";
        }
    }
}
