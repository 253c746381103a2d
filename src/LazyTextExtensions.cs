/*
 * Adds AppendInColor overloads that take a Unity Color and one to five format arguments. Each one
 * converts the color with ToColor and forwards the call to the engine's
 * LazyTextAppendFormattedExtensions.
 */
using Telmetra.StarDynasties.Engine.Text;
using Color = UnityEngine.Color;

/// <summary>
/// This class is used to offer extensions to the LazyText methods not included in Engine.
/// </summary>
internal static class LazyTextExtensions {

  /// <summary>
  /// Each overload passes its arguments through unchanged and in the same order. It then returns
  /// the same LazyText it was given, so calls can be chained on one text.
  /// </summary>
  public static LazyText AppendInColor(this LazyText text, Color color, object arg0) { LazyTextAppendFormattedExtensions.AppendInColor(text, color.ToColor(), arg0); return text; }

  public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1) { LazyTextAppendFormattedExtensions.AppendInColor(text, color.ToColor(), arg0, arg1); return text; }

  public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2) { LazyTextAppendFormattedExtensions.AppendInColor(text, color.ToColor(), arg0, arg1, arg2); return text; }

  public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2, object arg3) { LazyTextAppendFormattedExtensions.AppendInColor(text, color.ToColor(), arg0, arg1, arg2, arg3); return text; }

  public static LazyText AppendInColor(this LazyText text, Color color, object arg0, object arg1, object arg2, object arg3, object arg4) { LazyTextAppendFormattedExtensions.AppendInColor(text, color.ToColor(), arg0, arg1, arg2, arg3, arg4); return text; }

}
