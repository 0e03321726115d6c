using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Util.PropertyChanged;

namespace Util {
	/// <summary>
	/// View state shared by the windows and the image library. Every setter reports its own property name when the
	/// value changes. Canvas pixel = model coordinate [m] * ScaleFactor + VisualTranslateX/Y.
	/// </summary>
	public class ViewManager : ModelBase {
		public static ViewManager Instance { get; } = new ViewManager();

		private ViewManager() {
		}

		public PBMode Mode { get { return mMode; } set { Set(ref mMode, value); } }
		private PBMode mMode = PBMode.SystemMode;

		public BearingVisualizationType BearingVisualization { get { return mBearingVisualization; } set { Set(ref mBearingVisualization, value); } }
		private BearingVisualizationType mBearingVisualization;

		public LoadVisualizationType LoadVisualization { get { return mLoadVisualization; } set { Set(ref mLoadVisualization, value); } }
		private LoadVisualizationType mLoadVisualization;

		/// <summary>Pixels per metre.</summary>
		public double ScaleFactor { get { return mScaleFactor; } set { Set(ref mScaleFactor, value); } }
		private double mScaleFactor = 50;

		public double VisualTranslateX { get { return mVisualTranslateX; } set { Set(ref mVisualTranslateX, value); } }
		private double mVisualTranslateX = 100;

		public double VisualTranslateY { get { return mVisualTranslateY; } set { Set(ref mVisualTranslateY, value); } }
		private double mVisualTranslateY = 100;

		public double MinZoomLevel { get { return mMinZoomLevel; } set { Set(ref mMinZoomLevel, value); } }
		private double mMinZoomLevel = 0.2;

		public double MaxZoomLevel { get { return mMaxZoomLevel; } set { Set(ref mMaxZoomLevel, value); } }
		private double mMaxZoomLevel = 10;

		public double CurrentSystemZoomLevel { get { return mCurrentSystemZoomLevel; } set { Set(ref mCurrentSystemZoomLevel, value); } }
		private double mCurrentSystemZoomLevel = 1;

		public double CurrentResultZoomLevel { get { return mCurrentResultZoomLevel; } set { Set(ref mCurrentResultZoomLevel, value); } }
		private double mCurrentResultZoomLevel = 1;

		/// <summary>Cursor position in model coordinates.</summary>
		public Point CursorPosition { get { return mCursorPosition; } set { Set(ref mCursorPosition, value); } }
		private Point mCursorPosition;

		public Size RequiredCanvasSize { get { return mRequiredCanvasSize; } set { Set(ref mRequiredCanvasSize, value); } }
		private Size mRequiredCanvasSize = new Size(300, 300);

		public bool IsNodeLabelVisible { get { return mIsNodeLabelVisible; } set { Set(ref mIsNodeLabelVisible, value); } }
		private bool mIsNodeLabelVisible;

		public bool IsEdgeLabelVisible { get { return mIsEdgeLabelVisible; } set { Set(ref mIsEdgeLabelVisible, value); } }
		private bool mIsEdgeLabelVisible;

		/// <summary>The load case or combination whose loads the system view shows (DataModel objects, Util cannot name their types).</summary>
		public object CurrentSystemDisplayLastfall { get { return mCurrentSystemDisplayLastfall; } set { Set(ref mCurrentSystemDisplayLastfall, value); } }
		private object mCurrentSystemDisplayLastfall;

		public FontsizeLevel FontSize { get { return mFontSize; } set { Set(ref mFontSize, value); } }
		private FontsizeLevel mFontSize = FontsizeLevel.Medium;

		public ResultVisualizationType ResVizType { get { return mResVizType; } set { Set(ref mResVizType, value); } }
		private ResultVisualizationType mResVizType;

		/// <summary>The quantity that heatmaps and legends show, for load cases too (see SetLFKDisplayUnit).</summary>
		public LFKResultDisplayUnit LFKDisplayUnit { get { return mLFKDisplayUnit; } set { Set(ref mLFKDisplayUnit, value); } }
		private LFKResultDisplayUnit mLFKDisplayUnit;

		/// <summary>The load case quantity; a change also sets the matching LFKDisplayUnit before it is reported.</summary>
		public LFResultDisplayUnit LFDisplayUnit {
			get { return mLFDisplayUnit; }
			set {
				if (mLFDisplayUnit != value) {
					mLFDisplayUnit = value;
					SetLFKDisplayUnit();
					OnPropertyChanged(nameof(LFDisplayUnit), value);
				}
			}
		}
		private LFResultDisplayUnit mLFDisplayUnit;

		public bool IsFilterEnabled { get { return mIsFilterEnabled; } set { Set(ref mIsFilterEnabled, value); } }
		private bool mIsFilterEnabled;

		public double MinimumFilterValue { get { return mMinimumFilterValue; } set { Set(ref mMinimumFilterValue, value); } }
		private double mMinimumFilterValue;

		public double MaximumFilterValue { get { return mMaximumFilterValue; } set { Set(ref mMaximumFilterValue, value); } }
		private double mMaximumFilterValue;

		/// <summary>
		/// Sets LFKDisplayUnit to the combination quantity of the current LFDisplayUnit (called when load cases are shown).
		/// </summary>
		public void SetLFKDisplayUnit() {
			LFKDisplayUnit = HelperMethods.GetLfkUnitForLfUnit(LFDisplayUnit);
		}

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null) {
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged(name, value);
		}
	}
}
