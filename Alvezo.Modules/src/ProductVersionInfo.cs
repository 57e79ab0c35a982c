namespace Alvezo.Modules;

using System;
using Alvezo.Shared.Modules.ValueObjects;
/// <summary>
///     { 
///         "name": "VisitManagementManager",
///         "version": "1.19",
///         "api-version":
///         {
///             "latest": "1.0",
///             "oldest-supported": "1.0"
///         },
///         "description": "Sample description"
///     }
/// </summary>
/// <param name="Product">A records product name represents the programs file name without extension "VisitManagementManager.exe" type ProductName record</param>
/// <param name="ProductVersion">A records product version represents version of the program "1.19" type ProductVersion record</param>
/// <param name="Default">Default program api version type Version record</param>
/// <param name="Description">Description as name implays contains the description of the user defined product </param>
public record ProductVersionInfo(ProductName Product, ProductVersion ProductVersion, DefaultApiVersion Default, AppDescription Description)
{
    /// <summary>
    /// Every part holds its placeholder: an empty name and description, and versions of -1.-1.
    /// </summary>
    public static readonly ProductVersionInfo Invalid = new ProductVersionInfo(ProductName.Invalid, Modules.ProductVersion.Invalid, DefaultApiVersion.Invalid, AppDescription.Invalid);

    /// <summary>
    /// Takes the name and version from the running program, so construction throws if that version
    /// text cannot be parsed.
    /// </summary>
    public ProductVersionInfo(DefaultApiVersion Default, AppDescription Description) : this(ProductName.FromFile, Modules.ProductVersion.FromFile, Default, Description)
    {
    }

    /// <summary>
    /// Gives "major.minor" text. For example, Major 1 and Minor 19 give "1.19".
    /// </summary>
    public string ProductVersionText => $"{ProductVersion.Major}.{ProductVersion.Minor}";

    public VersionInfo ToVersionInfo() => new(this.Product.Name, this.ProductVersionText, VersionTools.FileVersionFromFile(), this.Description.Info);
}
