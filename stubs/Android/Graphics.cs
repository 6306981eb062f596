// Stands in for Android's drawing and views: a Canvas that records what is drawn and under which
// clip, Path, Paint, Color, View and ViewGroup (which draws each child through DrawChild).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        Color(uint argb) => this.argb = argb;

        /// <summary>"#RRGGBB" (opaque) or "#AARRGGBB".</summary>
        public static Color ParseColor(string text)
        {
            // Unlike Android's Color.parseColor, which also accepts color names such as red, this
            // accepts only the # forms, and it throws Java.Lang.Exception rather than
            // IllegalArgumentException.
            if (text == null || text[0] != '#' || (text.Length != 7 && text.Length != 9)
                || !uint.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                throw new Java.Lang.Exception("Unknown color: " + text);
            return new Color(text.Length == 7 ? 0xFF000000 | v : v);
        }

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Cw, Ccw }

        readonly List<string> figures = new List<string>();

        public void AddCircle(float x, float y, float radius, Direction dir) =>
            figures.Add(FormattableString.Invariant($"circle({x},{y},{radius})"));

        public override string ToString() => string.Join("+", figures);
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke }

        Style style;
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }

        public void SetStyle(Style value) => style = value;

        public override string ToString() =>
            FormattableString.Invariant($"{style.ToString().ToLowerInvariant()} {StrokeWidth}px {Color}{(AntiAlias ? " antialias" : "")}");
    }

    public class Canvas : Java.Lang.Object
    {
        readonly Stack<string> saved = new Stack<string>();
        string clip;

        /// <summary>What was drawn, in order, each with the clip it was drawn under.</summary>
        public List<string> Log { get; } = new List<string>();

        public int Save() { saved.Push(clip); return saved.Count; }
        public void Restore() => clip = saved.Pop();

        public bool ClipPath(Path path)
        {
            clip = clip == null ? path.ToString() : clip + " & " + path;
            // Always returns true here; Android returns whether the resulting clip is non-empty.
            return true;
        }

        public void DrawPath(Path path, Paint paint) => Record(path + " " + paint);

        internal void Record(string what) => Log.Add(clip == null ? what : what + " clipped to " + clip);
    }
}

namespace Android.Views
{
    public enum LayerType { None, Software, Hardware }

    public class View : Java.Lang.Object
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public LayerType LayerType { get; private set; }

        public void SetLayerType(LayerType type, Paint paint) => LayerType = type;

        public virtual void Layout(int left, int top, int right, int bottom)
        {
            Width = right - left;
            Height = bottom - top;
        }

        public virtual void Draw(Canvas canvas) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public void AddView(View child) => children.Add(child);

        /// <summary>Children fill the group.</summary>
        public override void Layout(int left, int top, int right, int bottom)
        {
            base.Layout(left, top, right, bottom);
            foreach (var child in children) child.Layout(0, 0, Width, Height);
        }

        public override void Draw(Canvas canvas)
        {
            foreach (var child in children) DrawChild(canvas, child, Environment.TickCount);
        }

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime)
        {
            child.Draw(canvas);
            return false;
        }
    }
}
