// Stand-in for the rest of the maker's com.quaretra.project framework: the in-game renderer names
// these namespaces in its usings but uses nothing in them.
namespace com.quaretra.project { }
namespace com.quaretra.project.asset { }
namespace com.quaretra.project.audio { }
