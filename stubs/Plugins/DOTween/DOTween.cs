// Stand-in for DOTween (DG.Tweening). NpcControl imports the namespace but calls none of its members, so the
// namespace is all that stands here.
namespace DG.Tweening { }
