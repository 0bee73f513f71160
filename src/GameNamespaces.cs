/*
 * Namespaces that scripts import and take nothing from.
 */
namespace CalmeZaGame { }
namespace GamePlay { }
namespace Outfit { }
