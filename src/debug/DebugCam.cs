/*
 * Produces a slowly wandering camera offset and zoom offset for video-recording mode. Each Update
 * counts two timers down by the frame time and picks a new random goal when a timer expires. It
 * then eases the current values toward those goals, and CamMgr.Update adds the results to its own
 * goal scroll and zoom.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;

namespace CharlieWin.debug
{
	public class DebugCam
	{
		/// <summary>
		/// Values for vidRecordCam, read by CamMgr's video-mode switch; 0 matches no case there, so
		/// the camera is left alone.
		/// </summary>
		public const int VID_RECORD_CAM_NORMAL = 0;
		public const int VID_RECORD_CAM_SPRINT = 1;
		public const int VID_RECORD_CAM_FOCUS = 2;
		public const int VID_RECORD_CAM_FOCUS_OUT = 3;
		
		public const int EXCITE_CAM_NONE = 0;
		public const int EXCITE_CAM_THROWS = 1;
		public const int EXCITE_CAM_KNOCKBACKS = 2;
		
		public static int exciteCam = EXCITE_CAM_THROWS;
		
		public static int videoMode = 0;
		public static int vidRecordCam = 0;
		public static bool hideHud = false;
		public static Vector2 offSet = new Vector2();
		private static Vector2 goalOffset = new Vector2();
		private static float offsetFrame = 0;
		public static float zoomOffset = 0;
		private static float goalZoomOffset = 0;
		private static float zoomOffsetFrame = 0;
		
		
		internal static void Update()
		{
			offsetFrame -= Game1.frameTime;
			if(offsetFrame < 0)
			{
				// Adding to the timer rather than assigning it keeps any overshoot below zero, so
				// the next retarget comes a random 0.2 to 0.9 later.
				offsetFrame += Rand.GetRandomFloat(0.2f,0.9f);
				goalOffset = Rand.GetRandomVec2(-1,1,-1,1) * 30;
			}
			
			
			zoomOffsetFrame -= Game1.frameTime;
			if(zoomOffsetFrame < 0)
			{
				zoomOffsetFrame += Rand.GetRandomFloat(0.2f,1.5f);
				goalZoomOffset = Rand.GetRandomFloat(-4,0);
			}
			
			// Exponential easing: at a frame time of 1/60 each call closes one sixth of the
			// remaining gap, so the offset settles within a fraction of a second.
			offSet += (goalOffset - offSet) * Game1.frameTime * 10;
			zoomOffset += (goalZoomOffset-zoomOffset) * Game1.frameTime * 10;
		}
	}
}
