/*
 * The host (example/) reads the stand-ins' kept state for `show`; the tests may switch the store
 * stand-in to paid.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Example")]
[assembly: InternalsVisibleTo("Tests")]
