/*
 * Draws an image element clipped to a centered circle, then strokes a thin border around that
 * circle. Layer setup happens when an element is attached, and the clipping and border drawing
 * happen each time the child view is drawn.
 */
using System;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VelreRa.Droid.Renderers;
using View = Android.Views.View;
using Android.OS;
[assembly: ExportRenderer(typeof(VelreRa.Controls.RoundedImage), typeof(RoundedImageRenderer))]

namespace VelreRa.Droid.Renderers
{
    /// <summary>
    /// Muestra las imágenes recortadas en forma circular con un borde.
    /// </summary>
    public class RoundedImageRenderer : ImageRenderer
    {
		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // When a previous element is being replaced, the layer setup below is skipped.
            if (e.OldElement != null)
            {
                return;
            }

            // Path clipping is not supported on hardware-accelerated canvases before API 18, so
            // older devices render this view in software.
            if ((int)Build.VERSION.SdkInt < 18)
            {
                this.SetLayerType(Android.Views.LayerType.Software, null);
            }
        }

        //indica el borde.
        protected override bool DrawChild(Canvas canvas, View child, long drawingTime)
        {

            try
            {
                // This is integer math: a 200 by 150 view gives 150 / 2 = 75, then 70 after the
                // 5-pixel inset, which leaves room for the border stroke.
                var radius = Java.Lang.Math.Min(Width, Height) / 2;
                radius = radius - 5;

                Path path = new Path();

                path.AddCircle(Width / 2f, Height / 2f, radius, Android.Graphics.Path.Direction.Ccw);

                // Save and Restore bracket the clip, so the border drawn afterwards is not cut off
                // by it.
                canvas.Save();
                canvas.ClipPath(path);
                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();


                path = new Path();
                path.AddCircle(Width / 2f, Height / 2f, radius, Android.Graphics.Path.Direction.Ccw);

                Paint paint = new Paint
                {
                    Color = Android.Graphics.Color.ParseColor("#505051"), //according to your ImageView css.
                    AntiAlias = true,
                    StrokeWidth = 3
                };
                paint.SetStyle(Paint.Style.Stroke);
                canvas.DrawPath(path, paint);

                paint.Dispose();
                path.Dispose();

                return result;
            }
            catch (Java.Lang.Exception)
            {
                // If any Java-side drawing step fails, the child is drawn plainly with no clip and
                // no border.
                return base.DrawChild(canvas, child, drawingTime);
            }
        }

        public RoundedImageRenderer() : base()
        {
        }
    }
}
