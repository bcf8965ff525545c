/*
 * Holds the editing options for one image job as bindable properties and turns the enabled ones
 * into a single options string for image processing. Property setters raise change notifications
 * so bound controls stay in sync, and the rotate commands step RotateValue in quarter turns.
 * OptionsToString walks the option groups in a fixed order and joins text fragments fetched by
 * numeric id through GetString with the formatted option values. ApplyOptions previews the full
 * string on the owning ImagesViewModel's current image and subscribes OnImageUpdated, which
 * unsubscribes itself and applies only the geometry part (cut, resize, rotate). The static helpers
 * at the end cast object arguments to their real types and forward to one framework or view-model
 * call.
 */
using Ralbevel.ApplicationUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;

namespace ImageViewModels
{
	/// <summary>
	/// State lives in the private fields at the end of the class; only OptionsToString reads them
	/// together, so a new option must be added both as a property and as a branch there.
	/// </summary>
	internal class ImageJobViewModel : BaseViewModel
	{
		/// <summary>
		/// This setter, like most below, stores the value and raises PropertyChanged with the
		/// property name even when the value is unchanged; no setter checks a range.
		/// </summary>
		public bool NegativeIsEnabled
		{
			get
			{
				return negativeIsEnabled;
			}
			set
			{
				negativeIsEnabled = value;
				OnPropertyChanged("NegativeIsEnabled");
			}
		}

		public bool InvertNegativeIsEnabled
		{
			get
			{
				return invertNegativeIsEnabled;
			}
			set
			{
				invertNegativeIsEnabled = value;
				OnPropertyChanged("InvertNegativeIsEnabled");
			}
		}

		public bool TiltShiftIsEnabled
		{
			get
			{
				return tiltShiftIsEnabled;
			}
			set
			{
				tiltShiftIsEnabled = value;
				OnPropertyChanged("TiltShiftIsEnabled");
			}
		}

		public bool TiltShiftIsTechnicalEnabled
		{
			get
			{
				return tiltShiftIsTechnicalEnabled;
			}
			set
			{
				tiltShiftIsTechnicalEnabled = value;
				OnPropertyChanged("TiltShiftIsTechnicalEnabled");
			}
		}

		public bool TiltShiftUndoIsEnabled
		{
			get
			{
				return tiltShiftUndoIsEnabled;
			}
			set
			{
				tiltShiftUndoIsEnabled = value;
				OnPropertyChanged("TiltShiftUndoIsEnabled");
			}
		}

		/// <summary>
		/// Written unscaled with the en-US number format in the tilt-shift fragment.
		/// </summary>
		public double TiltShiftBlurRadius
		{
			get
			{
				return tiltShiftBlurRadius;
			}
			set
			{
				tiltShiftBlurRadius = value;
				OnPropertyChanged("TiltShiftBlurRadius");
			}
		}

		/// <summary>
		/// Percentage: divided by 100 before output, so 25 is written as 0.25.
		/// </summary>
		public double TiltShiftBorderSize
		{
			get
			{
				return tiltShiftBorderSize;
			}
			set
			{
				tiltShiftBorderSize = value;
				OnPropertyChanged("TiltShiftBorderSize");
			}
		}

		public int TiltShiftWidth
		{
			get
			{
				return tiltShiftWidth;
			}
			set
			{
				tiltShiftWidth = value;
				OnPropertyChanged("TiltShiftWidth");
			}
		}

		public int TiltShiftHeight
		{
			get
			{
				return tiltShiftHeight;
			}
			set
			{
				tiltShiftHeight = value;
				OnPropertyChanged("TiltShiftHeight");
			}
		}

		/// <summary>
		/// Tilt-shift rectangle in whole units; X, Y, width and height are written as integers in
		/// that order.
		/// </summary>
		public int TiltShiftX
		{
			get
			{
				return tiltShiftX;
			}
			set
			{
				tiltShiftX = value;
				OnPropertyChanged("TiltShiftX");
			}
		}

		public int TiltShiftY
		{
			get
			{
				return tiltShiftY;
			}
			set
			{
				tiltShiftY = value;
				OnPropertyChanged("TiltShiftY");
			}
		}

		public bool RepairIsEnabled
		{
			get
			{
				return repairIsEnabled;
			}
			set
			{
				repairIsEnabled = value;
				OnPropertyChanged("RepairIsEnabled");
			}
		}

		public bool AutoRepairIsEnabled
		{
			get
			{
				return autoRepairIsEnabled;
			}
			set
			{
				autoRepairIsEnabled = value;
				OnPropertyChanged("AutoRepairIsEnabled");
			}
		}

		public bool AutoRepairIsVisible
		{
			get
			{
				return autoRepairIsVisible;
			}
			set
			{
				autoRepairIsVisible = value;
				OnPropertyChanged("AutoRepairIsVisible");
			}
		}

		public bool ArtefactsIsEnabled
		{
			get
			{
				return artefactsIsEnabled;
			}
			set
			{
				artefactsIsEnabled = value;
				OnPropertyChanged("ArtefactsIsEnabled");
			}
		}

		public bool NoiseIsEnabled
		{
			get
			{
				return noiseIsEnabled;
			}
			set
			{
				noiseIsEnabled = value;
				OnPropertyChanged("NoiseIsEnabled");
			}
		}

		/// <summary>
		/// The Min and Max companions only store bounds for binding; nothing in this class clamps
		/// the value to them.
		/// </summary>
		public int NoiseValue
		{
			get
			{
				return noiseValue;
			}
			set
			{
				noiseValue = value;
				OnPropertyChanged("NoiseValue");
			}
		}

		public int NoiseMaxValue
		{
			get
			{
				return noiseMaxValue;
			}
			set
			{
				noiseMaxValue = value;
				OnPropertyChanged("NoiseMaxValue");
			}
		}

		public int NoiseMinValue
		{
			get
			{
				return noiseMinValue;
			}
			set
			{
				noiseMinValue = value;
				OnPropertyChanged("NoiseMinValue");
			}
		}

		/// <summary>
		/// Each unit becomes half a unit of artefact strength in OptionsToString, capped at 50.
		/// </summary>
		public int ArtefactsValue
		{
			get
			{
				return artefactsValue;
			}
			set
			{
				artefactsValue = value;
				OnPropertyChanged("ArtefactsValue");
			}
		}

		public int ArtefactsMaxValue
		{
			get
			{
				return artefactsMaxValue;
			}
			set
			{
				artefactsMaxValue = value;
				OnPropertyChanged("ArtefactsMaxValue");
			}
		}

		public int ArtefactsMinValue
		{
			get
			{
				return artefactsMinValue;
			}
			set
			{
				artefactsMinValue = value;
				OnPropertyChanged("ArtefactsMinValue");
			}
		}

		/// <summary>
		/// Percentage turned into a 0..1 blending factor by dividing by 100, e.g. 80 becomes 0.8.
		/// </summary>
		public int ArtefactsBlendingIntensity
		{
			get
			{
				return artefactsBlendingIntensity;
			}
			set
			{
				artefactsBlendingIntensity = value;
				OnPropertyChanged("ArtefactsBlendingIntensity");
			}
		}

		public int ArtefactsMinBlendingIntensity
		{
			get
			{
				return artefactsMinBlendingIntensity;
			}
			set
			{
				artefactsMinBlendingIntensity = value;
				OnPropertyChanged("ArtefactsMinBlendingIntensity");
			}
		}

		public int ArtefactsMaxBlendingIntensity
		{
			get
			{
				return artefactsMaxBlendingIntensity;
			}
			set
			{
				artefactsMaxBlendingIntensity = value;
				OnPropertyChanged("ArtefactsMaxBlendingIntensity");
			}
		}

		public bool RepairOptimizeIsEnabled
		{
			get
			{
				return repairOptimizeIsEnabled;
			}
			set
			{
				repairOptimizeIsEnabled = value;
				OnPropertyChanged("RepairOptimizeIsEnabled");
			}
		}

		public bool OptimizeIsEnabled
		{
			get
			{
				return optimizeIsEnabled;
			}
			set
			{
				optimizeIsEnabled = value;
				OnPropertyChanged("OptimizeIsEnabled");
			}
		}

		public bool AutoOptimizeIsEnabled
		{
			get
			{
				return autoOptimizeIsEnabled;
			}
			set
			{
				autoOptimizeIsEnabled = value;
				OnPropertyChanged("AutoOptimizeIsEnabled");
			}
		}

		public bool AutoColorIsEnabled
		{
			get
			{
				return autoColorIsEnabled;
			}
			set
			{
				autoColorIsEnabled = value;
				OnPropertyChanged("AutoColorIsEnabled");
			}
		}

		public bool HDRIsEnabled
		{
			get
			{
				return hdrIsEnabled;
			}
			set
			{
				hdrIsEnabled = value;
				OnPropertyChanged("HDRIsEnabled");
			}
		}

		/// <summary>
		/// Percentage read only when AutoOptimizeIsEnabled is false; divided by 100 in
		/// OptionsToString.
		/// </summary>
		public int OptimizeValue
		{
			get
			{
				return optimizeValue;
			}
			set
			{
				optimizeValue = value;
				OnPropertyChanged("OptimizeValue");
			}
		}

		public int OptimizeMaxValue
		{
			get
			{
				return optimizeMaxValue;
			}
			set
			{
				optimizeMaxValue = value;
				OnPropertyChanged("OptimizeMaxValue");
			}
		}

		public int OptimizeMinValue
		{
			get
			{
				return optimizeMinValue;
			}
			set
			{
				optimizeMinValue = value;
				OnPropertyChanged("OptimizeMinValue");
			}
		}

		/// <summary>
		/// Read only when AutoColorIsEnabled is false; scaled by 0.01, so 50 is written as 0.5.
		/// </summary>
		public int ColorValue
		{
			get
			{
				return colorValue;
			}
			set
			{
				colorValue = value;
				OnPropertyChanged("ColorValue");
			}
		}

		public int ColorMaxValue
		{
			get
			{
				return colorMaxValue;
			}
			set
			{
				colorMaxValue = value;
				OnPropertyChanged("ColorMaxValue");
			}
		}

		public int ColorMinValue
		{
			get
			{
				return colorMinValue;
			}
			set
			{
				colorMinValue = value;
				OnPropertyChanged("ColorMinValue");
			}
		}

		public bool IsResizeEnabled
		{
			get
			{
				return isResizeEnabled;
			}
			set
			{
				isResizeEnabled = value;
				OnPropertyChanged("IsResizeEnabled");
			}
		}

		public bool ResizeTechnicalIsEnabled
		{
			get
			{
				return resizeTechnicalIsEnabled;
			}
			set
			{
				resizeTechnicalIsEnabled = value;
				OnPropertyChanged("ResizeTechnicalIsEnabled");
			}
		}

		/// <summary>
		/// Either a pixel count or a percentage, chosen by ResizeParams; a fractional pixel value
		/// is truncated when written.
		/// </summary>
		public double ResizeScaleWidth
		{
			get
			{
				return resizeScaleWidth;
			}
			set
			{
				resizeScaleWidth = value;
				OnPropertyChanged("ResizeScaleWidth");
			}
		}

		public double ResizeScaleHeight
		{
			get
			{
				return resizeScaleHeight;
			}
			set
			{
				resizeScaleHeight = value;
				OnPropertyChanged("ResizeScaleHeight");
			}
		}

		/// <summary>
		/// PIXEL selects whole-pixel output; any other value makes OptionsToString treat both scale
		/// values as percentages.
		/// </summary>
		public IP2ViewModel.IP2RESIZEPARAMS ResizeParams
		{
			get
			{
				return resizeParams;
			}
			set
			{
				resizeParams = value;
				OnPropertyChanged("ResizeParams");
			}
		}

		/// <summary>
		/// Converted to its text through InterpolationName before it is written into the resize
		/// fragment.
		/// </summary>
		public IP2ViewModel.IP2INTERPOLATIONS ResizeInterpolation
		{
			get
			{
				return resizeInterpolation;
			}
			set
			{
				resizeInterpolation = value;
				OnPropertyChanged("ResizeInterpolation");
			}
		}

		/// <summary>
		/// Percentage divided by 100 and written with the en-US number format, e.g. 75 becomes
		/// 0.75.
		/// </summary>
		public double RedEyesIntensity
		{
			get
			{
				return redEyesIntensity;
			}
			set
			{
				redEyesIntensity = value;
				OnPropertyChanged("RedEyesIntensity");
			}
		}

		public bool RedEyesUndoIsEnabled
		{
			get
			{
				return redEyesUndoIsEnabled;
			}
			set
			{
				redEyesUndoIsEnabled = value;
				OnPropertyChanged("RedEyesUndoIsEnabled");
			}
		}

		/// <summary>
		/// Written as a plain integer after the intensity in the red-eye header.
		/// </summary>
		public int RedEyesBorderWidth
		{
			get
			{
				return redEyesBorderWidth;
			}
			set
			{
				redEyesBorderWidth = value;
				OnPropertyChanged("RedEyesBorderWidth");
			}
		}

		public bool RedEyesIsEnabled
		{
			get
			{
				return redEyesIsEnabled;
			}
			set
			{
				redEyesIsEnabled = value;
				OnPropertyChanged("RedEyesIsEnabled");
			}
		}

		/// <summary>
		/// Must be non-null whenever RedEyesIsEnabled is true, because OptionsToString reads its
		/// Count; an empty list still writes the red-eye header and closing text.
		/// </summary>
		public IList<RedEye> RedEyesValues
		{
			get
			{
				return redEyesValues;
			}
			set
			{
				redEyesValues = value;
				OnPropertyChanged("RedEyesValues");
			}
		}

		/// <summary>
		/// Turning cutting off zeroes the rectangle through the properties, so each coordinate
		/// raises its own notification before CutIsEnabled does; turning it on leaves the
		/// coordinates as they were.
		/// </summary>
		public bool CutIsEnabled
		{
			get
			{
				return cutIsEnabled;
			}
			set
			{
				cutIsEnabled = value;
				if (!cutIsEnabled)
				{
					this.CutX = 0;
					this.CutY = 0;
					this.CutWidth = 0;
					this.CutHeight = 0;
				}
				this.OnPropertyChanged("CutIsEnabled");
			}
		}

		/// <summary>
		/// Left, top, width and height of the cut rectangle, written as integers in both
		/// GeometryOptionsToString and OptionsToString.
		/// </summary>
		public int CutX
		{
			get
			{
				return cutX;
			}
			set
			{
				cutX = value;
				OnPropertyChanged("CutX");
			}
		}

		public int CutY
		{
			get
			{
				return cutY;
			}
			set
			{
				cutY = value;
				OnPropertyChanged("CutY");
			}
		}

		public int CutWidth
		{
			get
			{
				return cutWidth;
			}
			set
			{
				cutWidth = value;
				OnPropertyChanged("CutWidth");
			}
		}

		public int CutHeight
		{
			get
			{
				return cutHeight;
			}
			set
			{
				cutHeight = value;
				OnPropertyChanged("CutHeight");
			}
		}

		public bool RotateIsEnabled
		{
			get
			{
				return rotateIsEnabled;
			}
			set
			{
				rotateIsEnabled = value;
				OnPropertyChanged("RotateIsEnabled");
			}
		}

		/// <summary>
		/// Degrees in steps of 90 as kept by the rotate commands; 0 means no rotation and
		/// OptionsToString then writes nothing for it.
		/// </summary>
		public int RotateValue
		{
			get
			{
				return rotateValue;
			}
			set
			{
				rotateValue = value;
				OnPropertyChanged("RotateValue");
			}
		}

		public bool IsAnalogEffectEnabled
		{
			get
			{
				return isAnalogEffectEnabled;
			}
			set
			{
				isAnalogEffectEnabled = value;
				OnPropertyChanged("IsAnalogEffectEnabled");
			}
		}

		public ObservableCollection<EffectViewModel> AnalogEffects
		{
			get
			{
				return analogEffects;
			}
			set
			{
				analogEffects = value;
				OnPropertyChanged("AnalogEffects");
			}
		}

		/// <summary>
		/// The getter casts the object field back; null means nothing is selected and
		/// OptionsToString skips the group.
		/// </summary>
		public EffectViewModel SelectedAnalogEffect
		{
			get
			{
				return (EffectViewModel)selectedAnalogEffect;
			}
			set
			{
				selectedAnalogEffect = value;
				OnPropertyChanged("SelectedAnalogEffect");
			}
		}

		public bool IsBlackWhiteEffectEnabled
		{
			get
			{
				return isBlackWhiteEffectEnabled;
			}
			set
			{
				isBlackWhiteEffectEnabled = value;
				OnPropertyChanged("IsBlackWhiteEffectEnabled");
			}
		}

		public ObservableCollection<EffectViewModel> BlackWhiteEffects
		{
			get
			{
				return blackWhiteEffects;
			}
			set
			{
				blackWhiteEffects = value;
				OnPropertyChanged("BlackWhiteEffects");
			}
		}

		public EffectViewModel SelectedBlackWhiteEffect
		{
			get
			{
				return (EffectViewModel)selectedBlackWhiteEffect;
			}
			set
			{
				selectedBlackWhiteEffect = value;
				OnPropertyChanged("SelectedBlackWhiteEffect");
			}
		}

		public bool IsDistortionEffectEnabled
		{
			get
			{
				return isDistortionEffectEnabled;
			}
			set
			{
				isDistortionEffectEnabled = value;
				OnPropertyChanged("IsDistortionEffectEnabled");
			}
		}

		public ObservableCollection<EffectViewModel> DistortionEffects
		{
			get
			{
				return distortionEffects;
			}
			set
			{
				distortionEffects = value;
				OnPropertyChanged("DistortionEffects");
			}
		}

		public EffectViewModel SelectedDistortionEffect
		{
			get
			{
				return (EffectViewModel)selectedDistortionEffect;
			}
			set
			{
				selectedDistortionEffect = value;
				OnPropertyChanged("SelectedDistortionEffect");
			}
		}

		public double DistortionEffectIntensity
		{
			get
			{
				return distortionEffectIntensity;
			}
			set
			{
				distortionEffectIntensity = value;
				OnPropertyChanged("DistortionEffectIntensity");
			}
		}

		public bool BordersIsEnabled
		{
			get
			{
				return bordersIsEnabled;
			}
			set
			{
				bordersIsEnabled = value;
				OnPropertyChanged("BordersIsEnabled");
			}
		}

		public ObservableCollection<EffectViewModel> Borders
		{
			get
			{
				return borders;
			}
			set
			{
				borders = value;
				OnPropertyChanged("Borders");
			}
		}

		public EffectViewModel SelectedBorder
		{
			get
			{
				return (EffectViewModel)selectedBorder;
			}
			set
			{
				selectedBorder = value;
				OnPropertyChanged("SelectedBorder");
			}
		}

		/// <summary>
		/// Each command property builds its RelayCommand on first read and returns the cached
		/// instance from then on, so bindings share one object per command.
		/// </summary>
		public ICommand EffectsViewChangedCommand
		{
			get
			{
				if (this.effectsViewChangedCommand == null)
				{
					this.effectsViewChangedCommand = new RelayCommand(new Action<object>(this.OnEffectsViewChanged), new Predicate<object>(this.CanEffectsViewChange));
				}
				return (ICommand)this.effectsViewChangedCommand;
			}
		}

		private void OnEffectsViewChanged(object parameter)
		{
		}

		private bool CanEffectsViewChange(object parameter)
		{
			return true;
		}

		public ICommand EffectsSelectionChangedCommand
		{
			get
			{
				if (this.effectsSelectionChangedCommand == null)
				{
					this.effectsSelectionChangedCommand = new RelayCommand(new Action<object>(this.OnEffectsSelectionChanged), new Predicate<object>(this.CanEffectsSelectionChange));
				}
				return (ICommand)this.effectsSelectionChangedCommand;
			}
		}

		private void OnEffectsSelectionChanged(object parameter)
		{
		}

		private bool CanEffectsSelectionChange(object parameter)
		{
			return true;
		}

		public ICommand TiltShiftSelectionChangedCommand
		{
			get
			{
				if (this.tiltShiftSelectionChangedCommand == null)
				{
					this.tiltShiftSelectionChangedCommand = new RelayCommand(new Action<object>(this.OnTiltShiftSelectionChanged), new Predicate<object>(this.CanTiltShiftSelectionChange));
				}
				return (ICommand)this.tiltShiftSelectionChangedCommand;
			}
		}

		private void OnTiltShiftSelectionChanged(object parameter)
		{
		}

		private bool CanTiltShiftSelectionChange(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Executable only while RotateIsEnabled, through CanRotateLeft.
		/// </summary>
		public ICommand RotateLeftCommand
		{
			get
			{
				if (this.rotateLeftCommand == null)
				{
					this.rotateLeftCommand = new RelayCommand(new Action<object>(this.RotateLeft), new Predicate<object>(this.CanRotateLeft));
				}
				return (ICommand)this.rotateLeftCommand;
			}
		}

		/// <summary>
		/// Adds a quarter turn and wraps: 0 becomes 90, 180 becomes 270, and 270 becomes 0.
		/// </summary>
		private void RotateLeft(object parameter)
		{
			int value = this.RotateValue;
			value += 90;
			// Any result of 360 or more is set to 0, so a starting value of 300 also ends at 0
			// rather than 30.
			if (value >= 360)
			{
				value = 0;
			}
			this.RotateValue = value;
		}

		/// <summary>
		/// Gives RelayCommand the enabled state, so the bound control follows RotateIsEnabled.
		/// </summary>
		private bool CanRotateLeft(object parameter)
		{
			return this.RotateIsEnabled;
		}

		public ICommand RotateRightCommand
		{
			get
			{
				if (this.rotateRightCommand == null)
				{
					this.rotateRightCommand = new RelayCommand(new Action<object>(this.RotateRight), new Predicate<object>(this.CanRotateRight));
				}
				return (ICommand)this.rotateRightCommand;
			}
		}

		/// <summary>
		/// Subtracts a quarter turn and wraps below zero: 0 becomes 270 and 90 becomes 0.
		/// </summary>
		private void RotateRight(object parameter)
		{
			int value = this.RotateValue;
			value -= 90;
			// Adding 360 once keeps results in 0..359 for inputs from 0 to 449, e.g. 0 minus 90
			// gives 270.
			if (value < 0)
			{
				value += 360;
			}
			this.RotateValue = value;
		}

		private bool CanRotateRight(object parameter)
		{
			return this.RotateIsEnabled;
		}

		/// <summary>
		/// Builds only the rotate and cut fragments, using the same text ids as OptionsToString.
		/// </summary>
		public string GeometryOptionsToString()
		{
			string text = "";
			if (this.RotateIsEnabled)
			{
				// Unlike OptionsToString, the rotate fragment is written here even when
				// RotateValue is 0.
				text = text + GetString(9654) + this.RotateValue + GetString(5516);
			}
			if (this.CutIsEnabled)
			{
				text = text + GetString(9688) + this.CutX + GetString(9736) + this.CutY + GetString(9750) + this.CutWidth + GetString(9772) + this.CutHeight + GetString(9796);
			}
			return text;
		}

		/// <summary>
		/// Appends one fragment per enabled option in a fixed order: artefact repair, optimize and
		/// colour, red eyes, tilt shift, negative, cut, resize, rotate, then the black-and-white,
		/// analog, distortion and border effect commands. With geometryOnly true only the cut,
		/// resize and rotate fragments are produced. The result is empty when nothing applies.
		/// </summary>
		public string OptionsToString(bool geometryOnly = false)
		{
			string text = "";
			// The pair of texts used to rewrite numbers formatted with the current culture; every
			// ToString without a format argument below goes through this substitution.
			string replaceFrom = GetString(9820);
			string replaceTo = GetString(9826);
			// Used for the red-eye, tilt-shift and percentage resize numbers, which are formatted
			// directly with it instead of through the substitution.
			NumberFormatInfo numberFormat = CultureInfo.GetCultureInfo("en-US").NumberFormat;

			// Repair on its own writes nothing; a fragment appears only when artefacts are also
			// enabled with a positive strength.
			if (this.RepairIsEnabled && !geometryOnly)
			{
				double artefactsStrength = 0.0;
				// Defaults for when artefacts are off; strength 0 makes the fragment below be
				// skipped.
				double kernelSize = 7.0;
				double blending = 0.8;
				if (this.ArtefactsIsEnabled)
				{
					// Half of ArtefactsValue: 60 gives 30, while 120 gives 60 and is capped to 50
					// on the next lines.
					artefactsStrength = this.ArtefactsValue * 0.5;
					// Overrides the 0.8 default, e.g. ArtefactsBlendingIntensity 80 gives 0.8 and
					// 45 gives 0.45.
					blending = this.ArtefactsBlendingIntensity / 100.0;
					if (artefactsStrength > 50.0)
					{
						artefactsStrength = 50.0;
					}
					if (kernelSize > 51.0)
					{
						kernelSize = 51.0;
					}
				}
				if (kernelSize < 3.0)
				{
					kernelSize = 3.0;
				}
				if (kernelSize < 1.0)
				{
					kernelSize = 1.0;
				}
				if (kernelSize % 2.0 == 0.0)
				{
					kernelSize += 1.0;
				}
				// ArtefactsValue of 0 or less gives no positive strength, so the whole artefact
				// fragment is left out even when artefacts are enabled.
				if (artefactsStrength > 0.0 && this.ArtefactsIsEnabled)
				{
					string strengthText = artefactsStrength.ToString();
					if (strengthText.Contains(replaceFrom))
					{
						strengthText = strengthText.Replace(replaceFrom, replaceTo);
					}
					string kernelText = kernelSize.ToString();
					if (kernelText.Contains(replaceFrom))
					{
						kernelText = kernelText.Replace(replaceFrom, replaceTo);
					}
					string blendingText = blending.ToString();
					if (blendingText.Contains(replaceFrom))
					{
						blendingText = blendingText.Replace(replaceFrom, replaceTo);
					}
					// Strength, blending and kernel size are placed between fixed texts in this
					// order; ArtefactsValue 60 and blending 80 yield 30, 0.8 and kernel size 7.
					string artefactsOptions = GetString(9832) + strengthText + GetString(9872) + blendingText + GetString(9914) + kernelText + GetString(9944);
					text = text + GetString(9984) + artefactsOptions + GetString(10016);
				}
			}

			// Produces an optimize part and a colour part and wraps both in one fragment.
			if (this.OptimizeIsEnabled && !geometryOnly)
			{
				string colorOptions;
				// Automatic colour uses a fixed text with no number; otherwise ColorValue times
				// 0.01 is written.
				if (this.AutoColorIsEnabled)
				{
					colorOptions = GetString(10172);
				}
				else
				{
					string colorText = (this.ColorValue * 0.01).ToString();
					if (colorText.Contains(replaceFrom))
					{
						colorText = colorText.Replace(replaceFrom, replaceTo);
					}
					colorOptions = GetString(10124) + colorText + GetString(10166);
				}

				// Automatic mode fixes the value at 1; manual mode turns the percentage into a
				// factor.
				double optimize;
				if (this.AutoOptimizeIsEnabled)
				{
					optimize = 1.0;
				}
				else
				{
					// Dividing by 100.0 keeps the fraction, so OptimizeValue 40 gives 0.4 rather
					// than 0.
					optimize = this.OptimizeValue / 100.0;
				}
				// The second value written is capped at 1: 0.4 stays 0.4 and 1.5 becomes 1.
				string limitedText = Math.Min(optimize, 1.0).ToString();
				if (limitedText.Contains(replaceFrom))
				{
					limitedText = limitedText.Replace(replaceFrom, replaceTo);
				}
				// The first value written is raised to at least 1: OptimizeValue 40 yields 1 here
				// and 0.4 above, while 150 yields 1.5 here and 1 above.
				optimize = Math.Max(optimize, 1.0);
				string optimizeText = optimize.ToString();
				if (optimizeText.Contains(replaceFrom))
				{
					optimizeText = optimizeText.Replace(replaceFrom, replaceTo);
				}
				// The main value comes before the capped one in the optimize text.
				string optimizeOptions = GetString(10222) + optimizeText + GetString(10248) + limitedText + GetString(10166);
				text = text + GetString(10294) + optimizeOptions + GetString(300) + colorOptions + GetString(10016);
				// With HDR on, the same optimize and colour fragment is appended a second time,
				// unchanged.
				if (this.HDRIsEnabled)
				{
					text = text + GetString(10294) + optimizeOptions + GetString(300) + colorOptions + GetString(10016);
				}
			}

			// Writes a header with intensity and border width, one entry per red eye, then closing
			// text.
			if (this.RedEyesIsEnabled && !geometryOnly)
			{
				text = text + GetString(10332) + (this.RedEyesIntensity / 100.0).ToString(numberFormat) + GetString(10392) + this.RedEyesBorderWidth + GetString(10428);
				// Reads RedEyesValues directly, so the list must be set whenever red eyes are
				// enabled.
				for (int index = 0; index < this.RedEyesValues.Count; index++)
				{
					// Each coordinate and radius is cast to int, which truncates toward zero, so X
					// 12.9 is written as 12.
					text = text + GetString(10436) + (int)this.RedEyesValues[index].X + GetString(9736) + (int)this.RedEyesValues[index].Y + GetString(10464) + (int)this.RedEyesValues[index].RadiusX + GetString(10490) + (int)this.RedEyesValues[index].RadiusY + GetString(5516);
				}
				text += GetString(10516);
			}

			// Depends on TiltShiftIsTechnicalEnabled, not TiltShiftIsEnabled.
			if (this.TiltShiftIsTechnicalEnabled && !geometryOnly)
			{
				// Blur radius is written as is and border size as a fraction (25 becomes 0.25),
				// both with the en-US format, followed by the integer rectangle.
				text = text + GetString(10556) + this.TiltShiftBlurRadius.ToString(numberFormat) + GetString(10610) + (this.TiltShiftBorderSize / 100.0).ToString(numberFormat) + GetString(10662) + this.TiltShiftX + GetString(9736) + this.TiltShiftY + GetString(9750) + this.TiltShiftWidth + GetString(9772) + this.TiltShiftHeight + GetString(10704);
			}

			// The fixed negative fragment needs both NegativeIsEnabled and
			// InvertNegativeIsEnabled.
			if (this.NegativeIsEnabled && this.InvertNegativeIsEnabled && !geometryOnly)
			{
				text += GetString(10740);
			}

			// Geometry: written regardless of geometryOnly, with the same text as
			// GeometryOptionsToString.
			if (this.CutIsEnabled)
			{
				text = text + GetString(9688) + this.CutX + GetString(9736) + this.CutY + GetString(9750) + this.CutWidth + GetString(9772) + this.CutHeight + GetString(9796);
			}

			// Geometry: requires both IsResizeEnabled and ResizeTechnicalIsEnabled; height is
			// written before width in both branches.
			if (this.IsResizeEnabled && this.ResizeTechnicalIsEnabled)
			{
				string interpolation = (string)InterpolationName(this.ResizeInterpolation);
				// Pixel mode truncates both sizes to int, so 640.7 is written as 640.
				if (this.ResizeParams == IP2ViewModel.IP2RESIZEPARAMS.PIXEL)
				{
					text = text + GetString(10824) + (int)this.ResizeScaleHeight + GetString(9750) + (int)this.ResizeScaleWidth + GetString(10860) + interpolation + GetString(5516);
				}
				else
				{
					// Percentages become factors, e.g. 50 and 200 are written as 0.5 and 2.
					double scaleHeight = this.ResizeScaleHeight / 100.0;
					double scaleWidth = this.ResizeScaleWidth / 100.0;
					text = text + GetString(10884) + scaleHeight.ToString(numberFormat) + GetString(10920) + scaleWidth.ToString(numberFormat) + GetString(10860) + interpolation + GetString(5516);
				}
			}

			// Geometry: a rotation of 0 adds nothing, unlike in GeometryOptionsToString.
			if (this.RotateIsEnabled && this.RotateValue != 0)
			{
				text = text + GetString(9654) + this.RotateValue + GetString(5516);
			}

			// Effect groups append the selected effect's own command text unchanged, in the order
			// black-and-white, analog, distortion, borders.
			if (this.IsBlackWhiteEffectEnabled && this.SelectedBlackWhiteEffect != null && !geometryOnly)
			{
				text += this.SelectedBlackWhiteEffect.EffectCommand;
			}

			if (this.IsAnalogEffectEnabled && this.SelectedAnalogEffect != null && !geometryOnly)
			{
				text += this.SelectedAnalogEffect.EffectCommand;
			}

			if (this.IsDistortionEffectEnabled && this.SelectedDistortionEffect != null && !geometryOnly)
			{
				text += this.SelectedDistortionEffect.EffectCommand;
			}

			if (this.BordersIsEnabled && this.SelectedBorder != null && !geometryOnly)
			{
				text += this.SelectedBorder.EffectCommand;
			}

			((TraceSource)AppHelper.Instance.Tracer).TraceData(TraceEventType.Verbose, 2, text);
			// The text just traced at Verbose level with event id 2 is returned.
			return text;
		}

		/// <summary>
		/// Stores the rectangle in the fields directly, so no notification is raised per
		/// coordinate.
		/// </summary>
		public void Cut(int x, int y, int width, int height)
		{
			this.cutX = x;
			this.cutY = y;
			this.cutWidth = width;
			this.cutHeight = height;
			// The only notification comes from here; if cutting was already on, the new
			// coordinates are kept because only turning it off resets them.
			this.CutIsEnabled = true;
		}

		/// <summary>
		/// Handler for PropertyChangedEventArgs: records the full options string as the main view
		/// model's current profile, then previews it.
		/// </summary>
		private void OnOptionsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			((ImagesViewModel)this.mainViewModel).CurrentXmlProfile = this.OptionsToString(false);
			this.ApplyOptions();
		}

		/// <summary>
		/// Two-step update: preview with all options now, then apply the geometry part once
		/// OnImageUpdated is invoked.
		/// </summary>
		public void ApplyOptions()
		{
			string options = this.OptionsToString(false);
			ImagesViewModel main = (ImagesViewModel)this.mainViewModel;
			// Delegates made from the same method and target compare equal, so removing first lets
			// a handler left by an earlier call be matched before adding it again.
			main.RemoveTransformationSucceededHandler(new ImagesViewModel.LoadingEventHandler(this.OnImageUpdated));
			main.AddTransformationSucceededHandler(new ImagesViewModel.LoadingEventHandler(this.OnImageUpdated));
			// Preview runs on the main view model's current image with every option, geometry
			// included.
			main.PreviewProfile(main.CurrentImage, options);
		}

		/// <summary>
		/// One-shot: unsubscribes itself before applying, so later invocations don't apply the
		/// profile again until ApplyOptions subscribes anew.
		/// </summary>
		private void OnImageUpdated(object sender, ImageFileItem image, string message)
		{
			string options = this.OptionsToString(true);
			ImagesViewModel main = (ImagesViewModel)this.mainViewModel;
			main.RemoveTransformationSucceededHandler(new ImagesViewModel.LoadingEventHandler(this.OnImageUpdated));
			// Applies only cut, resize and rotate to the current image, read again here rather
			// than taken from the image parameter.
			main.ApplyProfile(main.CurrentImage, options);
		}

		internal static void RuntimeInitialize()
		{
			GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.FHAFJJHMPJEIBBCOJDDCDLBOJEFFNFHBOGMH();
		}

		/// <summary>
		/// Casts both arguments; throws InvalidCastException when they are not an ImagesViewModel
		/// and an ImageJobViewModel.
		/// </summary>
		internal static void SetJobViewModel(object target, object viewModel)
		{
			((ImagesViewModel)target).JobViewModel = (ImageJobViewModel)viewModel;
		}

		/// <summary>
		/// Constant helpers that return a fixed boolean regardless of state.
		/// </summary>
		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}

		internal static void SetCurrentXmlProfile(object target, object profile)
		{
			((ImagesViewModel)target).CurrentXmlProfile = (string)profile;
		}

		/// <summary>
		/// Every fixed text fragment in this class comes from this lookup by integer id; the same
		/// id is reused wherever the same fragment is needed.
		/// </summary>
		internal static string GetString(int id)
		{
			return (string)MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(id);
		}

		/// <summary>
		/// Lets a caller outside the class raise PropertyChanged on any BaseViewModel; the name
		/// argument must be a string.
		/// </summary>
		internal static void RaisePropertyChanged(object target, object propertyName)
		{
			((BaseViewModel)target).OnPropertyChanged((string)propertyName);
		}

		/// <summary>
		/// The argument must be an object array; string.Concat turns each element to text and
		/// treats null elements as empty.
		/// </summary>
		internal static object ConcatObjects(object values)
		{
			return string.Concat((object[])values);
		}

		internal static bool StringContains(object text, object value)
		{
			return ((string)text).Contains((string)value);
		}

		internal static object StringReplace(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}

		internal static object ConcatStrings(object values)
		{
			return string.Concat((string[])values);
		}

		internal static object Concat4(object first, object second, object third, object fourth)
		{
			return string.Concat((string)first, (string)second, (string)third, (string)fourth);
		}

		internal static object Concat3(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		/// <summary>
		/// Thin wrappers over Math.Min and Math.Max with no extra handling.
		/// </summary>
		internal static double Minimum(double first, double second)
		{
			return Math.Min(first, second);
		}

		internal static double Maximum(double first, double second)
		{
			return Math.Max(first, second);
		}

		/// <summary>
		/// GetCultureInfo throws CultureNotFoundException for an unknown name.
		/// </summary>
		internal static object GetCulture(object name)
		{
			return CultureInfo.GetCultureInfo((string)name);
		}

		internal static object GetNumberFormat(object culture)
		{
			return ((CultureInfo)culture).NumberFormat;
		}

		/// <summary>
		/// The argument must implement ICollection of RedEye, otherwise the cast throws.
		/// </summary>
		internal static int GetRedEyeCount(object redEyes)
		{
			return ((ICollection<RedEye>)redEyes).Count;
		}

		internal static object Concat2(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		/// <summary>
		/// Maps an interpolation value to its text through the IP2ViewModel extension;
		/// OptionsToString casts the result to string.
		/// </summary>
		internal static object InterpolationName(IP2ViewModel.IP2INTERPOLATIONS interpolation)
		{
			return IP2ViewModel.IP2InterpolationsExtensions.GetInterpolationCommand(interpolation);
		}

		internal static object GetEffectCommand(object effect)
		{
			return ((EffectViewModel)effect).EffectCommand;
		}

		internal static object GetTracer(object helper)
		{
			return ((AppHelper)helper).Tracer;
		}

		/// <summary>
		/// Forwards to TraceSource.TraceData; the tracer argument must be a TraceSource.
		/// </summary>
		internal static void TraceData(object tracer, TraceEventType eventType, int id, object data)
		{
			((TraceSource)tracer).TraceData(eventType, id, data);
		}

		/// <summary>
		/// These helpers cast their arguments to ImagesViewModel, ImageFileItem and string and
		/// forward to the matching method; an argument of another type throws InvalidCastException.
		/// </summary>
		internal static void AddImageHandler(object target, object handler)
		{
			((ImagesViewModel)target).AddTransformationSucceededHandler((ImagesViewModel.LoadingEventHandler)handler);
		}

		internal static object GetCurrentImage(object target)
		{
			return ((ImagesViewModel)target).CurrentImage;
		}

		internal static void StartImageProcessing(object target, object image, object options)
		{
			((ImagesViewModel)target).PreviewProfile((ImageFileItem)image, (string)options);
		}

		internal static void RemoveImageHandler(object target, object handler)
		{
			((ImagesViewModel)target).RemoveTransformationSucceededHandler((ImagesViewModel.LoadingEventHandler)handler);
		}

		internal static void ApplyImageOptions(object target, object image, object options)
		{
			((ImagesViewModel)target).ApplyProfile((ImageFileItem)image, (string)options);
		}

		/// <summary>
		/// Owning images view model; every use casts it to ImagesViewModel, so it must hold that
		/// type before ApplyOptions or the property-change handler runs.
		/// </summary>
		private object mainViewModel;

		private bool negativeIsEnabled;

		private bool invertNegativeIsEnabled;

		private bool tiltShiftIsEnabled;

		private bool tiltShiftIsTechnicalEnabled;

		private bool tiltShiftUndoIsEnabled;

		private double tiltShiftBlurRadius;

		private double tiltShiftBorderSize;

		public int tiltShiftWidth;

		public int tiltShiftHeight;

		public int tiltShiftX;

		public int tiltShiftY;

		private bool repairIsEnabled;

		private bool autoRepairIsEnabled;

		private bool autoRepairIsVisible;

		private bool artefactsIsEnabled;

		private bool noiseIsEnabled;

		private int noiseValue;

		private int noiseMaxValue;

		private int noiseMinValue;

		private int artefactsValue;

		private int artefactsMaxValue;

		private int artefactsMinValue;

		private int artefactsBlendingIntensity;

		private int artefactsMinBlendingIntensity;

		private int artefactsMaxBlendingIntensity;

		private bool repairOptimizeIsEnabled;

		private bool optimizeIsEnabled;

		private bool autoOptimizeIsEnabled;

		private bool autoColorIsEnabled;

		private bool hdrIsEnabled;

		private int optimizeValue;

		private int optimizeMaxValue;

		private int optimizeMinValue;

		private int colorValue;

		private int colorMaxValue;

		private int colorMinValue;

		private bool isResizeEnabled;

		private bool resizeTechnicalIsEnabled;

		private double resizeScaleWidth;

		private double resizeScaleHeight;

		private IP2ViewModel.IP2RESIZEPARAMS resizeParams;

		private IP2ViewModel.IP2INTERPOLATIONS resizeInterpolation;

		private double redEyesIntensity;

		private bool redEyesUndoIsEnabled;

		private int redEyesBorderWidth;

		private bool redEyesIsEnabled;

		/// <summary>
		/// Read by OptionsToString only when red eyes are enabled.
		/// </summary>
		private IList<RedEye> redEyesValues;

		private bool cutIsEnabled;

		private int cutX;

		private int cutY;

		private int cutWidth;

		private int cutHeight;

		private bool rotateIsEnabled;

		private int rotateValue;

		private bool isAnalogEffectEnabled;

		private ObservableCollection<EffectViewModel> analogEffects;

		/// <summary>
		/// Stored as object and cast back in the getter; the setter only accepts EffectViewModel.
		/// </summary>
		private object selectedAnalogEffect;

		private bool isBlackWhiteEffectEnabled;

		private ObservableCollection<EffectViewModel> blackWhiteEffects;

		private object selectedBlackWhiteEffect;

		private bool isDistortionEffectEnabled;

		private ObservableCollection<EffectViewModel> distortionEffects;

		private object selectedDistortionEffect;

		private double distortionEffectIntensity;

		private bool bordersIsEnabled;

		private ObservableCollection<EffectViewModel> borders;

		private object selectedBorder;

		/// <summary>
		/// Lazily created command instances, null until the matching property is first read.
		/// </summary>
		private object effectsViewChangedCommand;

		private object effectsSelectionChangedCommand;

		private object tiltShiftSelectionChangedCommand;

		private object rotateLeftCommand;

		private object rotateRightCommand;

		/// <summary>
		/// One red-eye area: centre and radii in double precision, truncated to int when written
		/// into the options string.
		/// </summary>
		public struct RedEye
		{
			public double X;

			public double Y;

			public double RadiusX;

			public double RadiusY;
		}
	}
}
