/*
 * Pairs a document title and file name with a delegate that reads its content.
 */
using System;

namespace Alvezo.Shared.Modules.MicroUi;

public record OpenApiDocumentAccessor(string Title, string FileName, Func<string> ContentReader);
