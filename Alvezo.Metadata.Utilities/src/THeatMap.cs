/*
 * Describes detected colors read from data nodes and tallies them into clusters so that one
 * dominant color can be picked. A TColorDescriptor is built from a color group and compares by
 * value. TColorList.Update receives one descriptor list per observation and keys it by its first
 * entry's coordinates and color string. For each key it counts how often the key recurs and keeps
 * the list with the highest first-entry likelihood. GetBestColorCluster ranks clusters by hit
 * count, then likelihood, then recency.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using NodeNames = Alvezo.Metadata.Constants.NodeNames;

namespace Alvezo.Metadata.Utilities
{
    public class TColorDescriptor : IEquatable<TColorDescriptor>
    {
        /// <summary>
        /// -1 marks a coordinate or likelihood that was not read, and IsColorVectorValid relies on
        /// this.
        /// </summary>
        public int X { get; set; } = -1;
        public int Y { get; set; } = -1;
        public int Z { get; set; } = -1; 
        public float Likelihood { get; set; } = -1;
        public string ColorString { get; set; } = string.Empty;
        public string ColorSpace { get; set; } = string.Empty;

        public TColorDescriptor()
        {
            X = -1;
            Y = -1;
            Z = -1;
            Likelihood = -1;
            ColorString = string.Empty;
            ColorSpace = string.Empty;
        }

        public TColorDescriptor(DataNode.Group colorGroup, string colorSpace) : this()
        {
            if (colorGroup.TryGet<DataNode.Group>(NodeNames.colorValue.NodeName, out var colorValueNode))
            {
                // A coordinate is taken only when all three are present; otherwise X, Y and Z all
                // stay -1. Likelihood is read independently of them.
                if (colorValueNode!.TryGet<DataNode.Int>(NodeNames.x.NodeName, out var xValueNode) &&
                    colorValueNode!.TryGet<DataNode.Int>(NodeNames.y.NodeName, out var yValueNode) &&
                    colorValueNode!.TryGet<DataNode.Int>(NodeNames.z.NodeName, out var zValueNode))
                {
                    X = xValueNode!.Value;
                    Y = yValueNode!.Value;
                    Z = zValueNode!.Value;
                }

                if (colorValueNode!.TryGet<DataNode.Float>(NodeNames.likelihood.NodeName, out var likelihoodValueNode))
                {
                    Likelihood = likelihoodValueNode!.Value;
                }
            }
            if (colorGroup.TryGet<DataNode.String>(NodeNames.colorString.NodeName, out var descriptionNode))
            {
                ColorString = descriptionNode!.Value;
            }
            ColorSpace = colorSpace;
        }

        public TColorSpace GetColorSpace()
        {
            // An unset color space is treated as YCbCr; names are matched ignoring case, and any
            // other name gives Other.
            if (ColorSpace == string.Empty)
            {
                return TColorSpace.YCbCr;
            }
            if (ColorSpace.Equals("RGB", StringComparison.InvariantCultureIgnoreCase))
            {
                return TColorSpace.RGB;
            }
            if (ColorSpace.Equals("YCbCr", StringComparison.InvariantCultureIgnoreCase))
            {
                return TColorSpace.YCbCr;
            }

            return TColorSpace.Other;
        }
        public bool IsColorVectorValid()
        {
            if ((X < 0) || (Y < 0) || (Z < 0))
            {
                return false;
            }
            return true;
        }

        public bool Equals(TColorDescriptor? other)
        {
            if (other is null)
                return false;

            var that = other as TColorDescriptor;
            // Likelihood is compared exactly as a float, and the strings ordinally.
            return this.X == that!.X &&
                   this.Y == that.Y &&
                   this.Z == that.Z &&
                   this.Likelihood == that.Likelihood &&
                   this.ColorString == that.ColorString &&
                   this.ColorSpace == that.ColorSpace;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as TColorDescriptor);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(
                X,
                Y,
                Z,
                Likelihood,
                this.ColorString is null ? 0 : StringComparer.InvariantCulture.GetHashCode(ColorString),
                this.ColorSpace is null ? 0 : StringComparer.InvariantCulture.GetHashCode(ColorSpace)
                    );
        }
    }

    public class TColorList
    {
        int _updateCount = 0;
        /// <summary>
        /// The value holds the stored descriptor list, the number of updates that hit this key, and
        /// the update sequence number from when the list was last stored.
        /// </summary>
        readonly ConcurrentDictionary<(int, int, int, string), (List<TColorDescriptor>, int, int)> _colorClusters = new ConcurrentDictionary<(int, int, int, string), (List<TColorDescriptor>, int, int)>();
         
        string _colorSpace = string.Empty;

        public bool HasValue()
        {
            return !_colorClusters.IsEmpty;
        }
        public List<TColorDescriptor> GetBestColorCluster()
        {
            // Item1[0] always exists because Update never stores an empty list. With no clusters,
            // FirstOrDefault yields a default pair whose list is null, so an empty list is
            // returned.
            var bestColor = _colorClusters.OrderByDescending(c => c.Value.Item2).ThenByDescending(c => c.Value.Item1[0].Likelihood).ThenByDescending(c => c.Value.Item3).FirstOrDefault();
            return bestColor.Value.Item1 ?? new List<TColorDescriptor>();
        }
        
        //Returns true when best color cluster changed, otherwise false
        public bool Update(List<TColorDescriptor> colors)
        {
            if (colors.Count == 0)
                return false;

            var oldBestColor = GetBestColorCluster();

            // The last non-empty color space seen is remembered and written into descriptors that
            // lack one; these are the caller's objects, changed in place.
            var firstColorSpace = colors.Select(c => c.ColorSpace).FirstOrDefault(c => c != string.Empty);
            if(firstColorSpace != null)
                _colorSpace = firstColorSpace;

            foreach (var color in colors)
            {
                if(color.ColorSpace == string.Empty)
                    color.ColorSpace = _colorSpace;
            } 

            var bestColor = colors.First();
            var hashValue = (bestColor.X, bestColor.Y, bestColor.Z, bestColor.ColorString);
            // On a known key the hit count always rises, but the stored list and sequence number
            // change only when the new first likelihood is higher. Because v is a tuple copy,
            // returning v carries the raised count.
            _colorClusters.AddOrUpdate(hashValue, k => (colors, 1, Interlocked.Increment(ref _updateCount)), (k, v) =>
            {
                v.Item2 = v.Item2 + 1;
                if (v.Item1[0].Likelihood < bestColor.Likelihood)
                    return (colors, v.Item2, Interlocked.Increment(ref _updateCount));
                return v;
            });

            var newBestColorCluster = GetBestColorCluster();
            // Lists are compared by reference. The first update returns true, since the old result
            // was a fresh empty list. Replacing a cluster's list also returns true, even when the
            // same cluster stays best.
            return oldBestColor != newBestColorCluster;
        }
    }
}
