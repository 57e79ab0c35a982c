/*
 * Holds permission and resource data as plain carriers: each constructor stores its arguments once
 * into getter-only properties, and each instance also carries a separate string-to-string
 * attribute map.
 */
using System;
using System.Collections.Generic;

namespace Alvezo.Permission.Shared
{
    /// <summary>
    /// Represents a permission data object.
    /// </summary>
    public class PermissionDTO
    {
        public string Name { get; }
        public Guid Id { get; }
        public string Description { get; }

        public string Path { get; }

        /// <summary>
        /// Starts empty for each instance and the constructor never fills it; entries can still be
        /// added through the returned dictionary, although the private setter stops it being
        /// replaced.
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; } = new Dictionary<string, string>();

        public PermissionDTO(string name, Guid id, string description, string path)
        {
            Name = name;
            Id = id;
            Description = description;
            Path = path;
        }
    }

    /// <summary>
    /// Represents a resource data object.
    /// </summary>
    public class ResourcePermissionDTO
    {
        public string Name { get; }
        public Guid Id { get; }
        public string Description { get; }
        public string Path { get; }
        /// <summary>
        /// Type is the only field this class has beyond those of PermissionDTO.
        /// </summary>
        public string Type { get; }

        public Dictionary<string, string> Attributes { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// Arguments are stored exactly as passed, with no null or empty checks.
        /// </summary>
        public ResourcePermissionDTO(string name, Guid id, string description, string path, string type)
        {
            Name = name;
            Id = id;
            Description = description;
            Path = path;
            Type = type;
        }
    }
}
