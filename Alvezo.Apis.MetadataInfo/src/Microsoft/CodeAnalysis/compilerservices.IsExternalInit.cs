/*
 * Declares an internal marker attribute that editors hide and that is tagged with itself.
 */
namespace Microsoft.CodeAnalysis {
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Embedded]
    sealed class EmbeddedAttribute: Attribute {
    }
}
