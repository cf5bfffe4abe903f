/*
 * Converts between screen pixels and scene coordinates on depth layers seen by a perspective
 * camera held in static fields. Init must run first: SetProjectionMatrix reads the device's aspect
 * ratio, and Init sets zoom, the camera's X position, to -10. GetRealLoc and GetScreenLoc invert
 * each other for one layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SceneEdit
{
    public class SceneScroll
    {
        private static Matrix projectionMatrix;
        static GraphicsDevice dev;
        public static Vector2 screenSize;
        public static float zoom = 1;

        public static Vector2 scroll;

        public static void Init(GraphicsDevice _dev, Vector2 _screenSize)
        {
            dev = _dev;
            SetProjectionMatrix(MathHelper.PiOver4);
            screenSize = _screenSize;

            zoom = -10;
            scroll = new Vector2();
        }

        public static void SetProjectionMatrix(float fov)
        {
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, dev.Viewport.AspectRatio, 0.3f, 1000f);
        }

        public static float GetSize(float dist)
        {
            // The camera sits at (zoom, 0, 0) looking along X toward the layer, so world Z shows
            // as screen X, and the layer must lie beyond zoom on X. The result is the pixels
            // spanned by 0.01 units at that depth, which is smaller for farther layers.
            Matrix viewMatrix = Matrix.CreateLookAt(new Vector3(zoom, 0, 0), new Vector3(dist, 0, 0), new Vector3(0, 1, 0));
            Vector3 vec = dev.Viewport.Project(new Vector3(dist, 0, 0), projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 vec2 = dev.Viewport.Project(new Vector3(dist, 0, 0.01f), projectionMatrix, viewMatrix, Matrix.Identity);
            return vec2.X - vec.X;
        }

        public static Vector2 GetRealLoc(Vector2 loc, float layer)
        {
            Vector2 vec = loc - screenSize / 2;
            vec /= GetSize(layer);
            vec += scroll;
            return vec;
        }

        public static Vector2 GetScreenLoc(Vector3 loc)
        {
            Vector2 vec = new Vector2(loc.X, loc.Y) - scroll;
            vec *= GetSize(loc.Z);
            vec += screenSize / 2;
            return vec;
        }
    }
}
