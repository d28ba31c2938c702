// Stand-in for the maker's Proactor framework: the game names the namespace in its usings but
// calls nothing in it.
namespace Proactor { }
