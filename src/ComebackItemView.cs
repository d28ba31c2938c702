/*
 * Empty view type with no members beyond those of View.
 */
namespace Quaretra {
using UnityEngine;
using UnityEngine.UI;

public class ComebackItemView : View {
}
}
