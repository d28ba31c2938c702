// Stand-in for the rest of the maker's Mina framework: the game names these namespaces in its
// usings but calls nothing in them.
namespace Mina.Extension { }
namespace Mina.Control { }
namespace Mina.Util.Recording { }
namespace Mina.Framework.Patterns.Observer { }
