// Stand-in for Vectrosity's VectorLine: a line with its points on its own object under the shared "VectorCanvas"; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }

    public class VectorLine
    {
        private static Canvas CanvasValue;
        private readonly GameObject LineObject;

        /// <summary>The shared overlay canvas lines are drawn on, made on first use.</summary>
        public static Canvas canvas
        {
            get
            {
                if (CanvasValue == null)
                {
                    CanvasValue = new GameObject("VectorCanvas").AddComponent<Canvas>();
                    CanvasValue.renderMode = RenderMode.ScreenSpaceOverlay;
                }

                return CanvasValue;
            }
        }

        public VectorLine(string name, List<Vector2> points, float width)
        {
            points2 = points;
            LineObject = new GameObject(name, typeof(RectTransform));
            LineObject.transform.SetParent(canvas.transform, false);
        }

        /// <summary>
        /// Drops the points and the texture, leaving points2 null; Vectrosity keeps these points in
        /// points3.
        /// </summary>
        public VectorLine(string name, List<Vector3> points, Texture texture, float width)
        {
            LineObject = new GameObject(name, typeof(RectTransform));
            LineObject.transform.SetParent(canvas.transform, false);
        }

        public List<Vector2> points2 { get; private set; }

        public LineType lineType { get; set; } = LineType.Discrete;

        public Color color { get; set; } = Color.white;

        public bool smoothColor { get; set; }

        public bool active
        {
            get { return LineObject != null && LineObject.activeSelf; }
            set { LineObject.SetActive(value); }
        }

        public RectTransform rectTransform => (RectTransform)LineObject.transform;

        /// <summary>
        /// Ignores the colors, which Vectrosity applies to the line's segments.
        /// </summary>
        public void SetColors(List<Color32> lineColors)
        {
        }

        public void Draw()
        {
        }

        public void Draw3D()
        {
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line != null)
            {
                Object.Destroy(line.LineObject);
                line = null;
            }
        }

        public static void Destroy(List<VectorLine> lines)
        {
            foreach (VectorLine line in lines)
            {
                VectorLine l = line;
                Destroy(ref l);
            }
        }
    }
}
