// Stand-in for the Spine runtime (namespace Spine). MyRoomScene imports the namespace but uses none of its types,
// so the namespace is all that stands here.
namespace Spine { }
