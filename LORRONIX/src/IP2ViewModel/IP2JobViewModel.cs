/*
 * Holds the per-image editing settings of a photo job as bindable properties and turns them into
 * an XML command string that describes the image transformation. Every property setter stores its
 * value and then calls OnPropertyChanged. The constructor attaches a PropertyChanged handler that
 * rebuilds the command with GetCurrentJob, stores it as the images view model's CurrentXmlProfile
 * and calls RefreshCurrent. RefreshCurrent starts the full transformation of the current image and
 * subscribes a one-shot handler. When that transformation succeeds, the handler starts a second
 * transformation of the original image with only the crop, resize and rotate steps. The images
 * view model is shared both ways: this object keeps a reference to it and also registers itself as
 * that model's JobViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Timers;

using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Forms;


using Ralbevel.ApplicationUtils;
using IP2BaseViewModel = PhotoBoost.ObservableObject;
using IP2RelayCommand = PhotoBoost.RelayCommand;

namespace IP2ViewModel
{
    /// <summary>
    /// Settings are plain fields behind notifying properties. No setter clamps a value to its
    /// Min/Max pair, so ranges reach the output only through the arithmetic in GetCurrentJob, such
    /// as the cap of 50 on the noise intensity and the split of the optimize intensity at 1.0.
    /// </summary>
    internal class IP2JobViewModel : IP2BaseViewModel
    {
        #region sub-structures

        /// <summary>
        /// One ellipse for red-eye removal. GetCurrentJob writes it as an ellipse element and
        /// truncates each field to int. Because it is a mutable value type, an entry read from
        /// RedEyesValues is a copy; to change an ellipse, store a new value back into the list.
        /// </summary>
        public struct RedEyeValueContainer
        {

            ///<summary>
            /// constructor, data must be given
            /// </summary>
            public RedEyeValueContainer(double x, double y, double radiusX, double radiusY)
            {
                this.X = x;
                this.Y = y;
                this.RadiusX = radiusX;
                this.RadiusY = radiusY;
            }

            /// <summary>
            /// Public fields rather than properties, so a changed entry raises no notification of
            /// its own and the job is not rebuilt for it.
            /// </summary>
            public double X;
            public double Y;
            public double RadiusX;
            public double RadiusY;
        }
        #endregion sub-structures

        #region private attributes

        /// <summary>
        /// The shared images view model. It receives CurrentXmlProfile, runs both the full and the
        /// original-image transformations, and raises the OnTransformationSucceeded event that
        /// RefreshCurrent listens to. It is set once in the constructor and used on every refresh,
        /// so it must not be null.
        /// </summary>
        private IP2ImagesViewModel imagesViewModel;

        ///<summary>
        /// shall the optimization be enabled?
        /// </summary>
        private bool _optimizeIsEnabled = true;
        
        ///<summary>
        /// shall automatic optimization be enabled?
        /// </summary>
        private bool _autoOptimizeIsEnabled = true;

        /// <summary>
        /// When true, GetCurrentJob writes balance-intensity 1.0 and ColorValue has no effect.
        /// </summary>
        private bool _autoColorIsEnabled = true;

        /// <summary>
        /// Percent used for the enhance step when automatic optimization is off. The default 100
        /// gives intensity 1.0; 150 gives ahe-scope 1.5 while enhance-intensity stays capped at 1.
        /// </summary>
        private int _optimizeValue = 100;

        ///<summary>
        /// is the negative filter activated?
        /// </summary>
        private bool _negativeIsEnabled;

        /// <summary>
        /// The invert element is written only when both this flag and the negative flag are on and
        /// the job is not dimension-only.
        /// </summary>
        private bool _invertNegativeIsEnabled;

        ///<summary>
        /// is the tiltshift filter activated?
        /// </summary>
        private bool _tiltShiftIsEnabled;

        ///<summary>
        /// is the tiltshift filter (using values) activated?
        /// </summary>
        private bool _tiltShiftIsTechnicalEnabled;

        private bool _tiltShiftUndoIsEnabled;

        /// <summary>
        /// Written as blur-radius in en-US number format without scaling. The constructor sets it
        /// to 50.
        /// </summary>
        private double _tiltShiftBlurRadius;

        /// <summary>
        /// Given in percent. GetCurrentJob divides it by 100, so the default 3 becomes
        /// border-size-relative 0.03.
        /// </summary>
        private double _tiltShiftBorderSize;

        /// <summary>
        /// DO NOT MESS WITH IT!
        /// TAKE PROPERTIES INSTEAD!
        /// </summary>
        public int _tiltShiftWidth;
        /// <summary>
        /// DO NOT MESS WITH IT!
        /// TAKE PROPERTIES INSTEAD!
        /// </summary>
        public int _tiltShiftHeight;
        /// <summary>
        /// DO NOT MESS WITH IT!
        /// TAKE PROPERTIES INSTEAD!
        /// </summary>
        public int _tiltShiftX;
        /// <summary>
        /// DO NOT MESS WITH IT!
        /// TAKE PROPERTIES INSTEAD!
        /// </summary>
        public int _tiltShiftY;

        /// <summary>
        /// Gates the whole noise and artefact block. While it is off, no reduce-noise element is
        /// written, whatever ArtefactsIsEnabled says.
        /// </summary>
        private bool _repairIsEnabled;

        private bool _autoRepairIsEnabled;

        private bool _autoRepairIsVisible;

        private bool _artefactsIsEnabled;

        private bool _noiseIsEnabled;

        private int _noiseValue;

        private int _noiseMaxValue;

        private int _noiseMinValue;

        /// <summary>
        /// Halved into reduce-intensity and capped at 50, so 0..100 maps to 0..50. A value of 0
        /// writes no reduce-noise element at all.
        /// </summary>
        private int _artefactsValue;

        private int _artefactsMaxValue;

        private int _artefactsMinValue;

        /// <summary>
        /// Percent that GetCurrentJob divides by 100 into blend-intensity, so 80 becomes 0.8. The
        /// constructor sets its bounds to 10..100.
        /// </summary>
        private int _artefactsBlendingIntensity;

        private int _artefactsMinBlendingIntensity;

        private int _artefactsMaxBlendingIntensity;

        private bool _repairOptimizeIsEnabled;

        /// <summary>
        /// Makes the natural-enhance element appear twice with identical attributes. It is read
        /// only while optimization is on.
        /// </summary>
        private bool _hdrIsEnabled;

        /// <summary>
        /// Range bounds set in the constructor to 0..200. The OptimizeValue setter does not enforce
        /// them.
        /// </summary>
        private int _optimizeMaxValue;

        private int _optimizeMinValue;
        
        /// <summary>
        /// Percent multiplied by 0.01 into balance-intensity when automatic colour is off, so 60
        /// becomes 0.6.
        /// </summary>
        private int _colorValue;

        private int _colorMaxValue;

        private int _colorMinValue;

        ///<summary>
        /// is the resize filter enabled?
        /// </summary>
        private bool _isResizeEnabled;

        ///<summary>
        /// is the resize filter (using values) enabled?
        /// </summary>
        private bool _resizeTechnicalIsEnabled;

        ///<summary>
        /// width of the resize image
        /// </summary>
        private double _resizeScaleWidth;

        ///<summary>
        /// height of the resize image
        /// </summary>
        private double _resizeScaleHeight;

        /// <summary>
        /// Chooses how the two scale fields are read. PIXEL writes them as integer height and
        /// width; any other value treats them as percentages and writes scaleY and scaleX.
        /// </summary>
        private IP2RESIZEPARAMS _resizeParams;

        /// <summary>
        /// Turned into the method attribute of the resize element by
        /// IP2InterpolationsExtensions.GetInterpolationCommand.
        /// </summary>
        private IP2INTERPOLATIONS _resizeInterpolation;

        /// <summary>
        /// Percent that GetCurrentJob divides by 100 and formats in en-US style, so the default 80
        /// becomes 0.8.
        /// </summary>
        private double _redEyesIntensity;

        private bool _redEyesUndoIsEnabled;

        private int _redEyesBorderWidth;

        private bool _redEyesIsEnabled;

        /// <summary>
        /// Starts empty, and Reset replaces it with a new empty list. Adding to this list in place
        /// raises no notification; only assigning a new list through RedEyesValues does.
        /// </summary>
        private IList<RedEyeValueContainer> _redEyesValues = new List<RedEyeValueContainer>();

        private bool _cutIsEnabled;

        /// <summary>
        /// Crop rectangle, written as integers into impact-rect. It is zeroed whenever the crop is
        /// switched off through CutIsEnabled.
        /// </summary>
        private int _cutX;
        private int _cutY;
        private int _cutWidth;
        private int _cutHeight;

        private bool _rotateIsEnabled;

        /// <summary>
        /// Angle in degrees. Starting from a multiple of 90, the two rotate commands keep it within
        /// 0, 90, 180 and 270.
        /// </summary>
        private int _rotateValue;
        
        private bool _isAnalogEffectEnabled;
        
        /// <summary>
        /// The analog, black-and-white and distortion lists are created and filled in the
        /// constructor through their setters. Until then they are null, unlike the border list,
        /// which gets its collection from its field initializer.
        /// </summary>
        private ObservableCollection<IP2EffectsViewModel> _analog_effects;
        
        /// <summary>
        /// Only the selected entry's EffectCommand reaches the job string, and only while the
        /// matching enabled flag is on. A null selection writes nothing.
        /// </summary>
        private IP2EffectsViewModel _selectedAnalogEffect;
        
        private bool _isBlackWhiteEffectEnabled;
        
        private ObservableCollection<IP2EffectsViewModel> _black_white_effects;
        
        private IP2EffectsViewModel _selectedBlackWhiteEffect;
        
        private bool _isDistortionEffectEnabled;
        
        private ObservableCollection<IP2EffectsViewModel> _distortion_effects;
        
        private IP2EffectsViewModel _selectedDistortionEffect;
        
        private double _distortionEffectIntensity;
        
        private bool _bordersIsEnabled;

        private ObservableCollection<IP2EffectsViewModel> _borders = new ObservableCollection<IP2EffectsViewModel>();

        private IP2EffectsViewModel _selectedBorder;

        /// <summary>
        /// Each command object is created on the first read of its property and then reused.
        /// </summary>
        private ICommand _repairOptimizeAllCommand;
        
        private ICommand _repairOptimizeDefaultCommand;
        
        private ICommand _repairOptimizeResetCommand;

        private ICommand _rotateLeftCommand;

        private ICommand _rotateRightCommand;

        #endregion private attributes

        #region constructors

        /// <summary>
        /// constructor
        /// </summary>
        public IP2JobViewModel(IP2ImagesViewModel imagesViewModel)
        {
            // Must be assigned first: the PropertyChanged handler and RefreshCurrent both use it,
            // and the setters below already go through notification.
            this.imagesViewModel = imagesViewModel;

            //NOTE: needed hack in order to get RefreshCurrent() called only at the end
            this.imagesViewModel.JobViewModel = this;

            // Attached before the defaults below are assigned, so those assignments go through the
            // same notifying setters as later edits do.
            PropertyChanged += new PropertyChangedEventHandler(IP2JobViewModel_PropertyChanged);

            // Range bounds for the bound controls. No setter checks a value against them.
            this.OptimizeMinValue = 0;
            this.OptimizeMaxValue = 200;

            this.ColorMinValue = 0;
            this.ColorMaxValue = 100;

            this.NoiseMinValue = 0;
            this.NoiseMaxValue = 100;

            this.ArtefactsMinValue = 0;
            this.ArtefactsMaxValue = 100;

            // The blending minimum is 10, not 0, so within these bounds the lowest blend-intensity
            // is 0.1.
            this.ArtefactsMinBlendingIntensity = 10;
            this.ArtefactsMaxBlendingIntensity = 100;

            this.TiltShiftBorderSize = 3.0;
            this.TiltShiftBlurRadius = 50.0;

            // Default red-eye settings. With them, the remove-red-eyes element gets intensity 0.8
            // and border-width 3.
            this.RedEyesBorderWidth = 3;
            this.RedEyesIntensity = 80.0;

            this.DistortionEffectIntensity = 100.0;

            // Rotation is switched on here. Together with the optimize, auto-optimize and
            // auto-colour flags that start true in their fields, a fresh job gives the element
            // natural-enhance with ahe-scope 1, enhance-intensity 1 and balance-intensity 1.0, and
            // no rotate element while the angle is 0.
            this.RotateIsEnabled = true;

            // Each entry is built with a back-reference to this job and one IP2EFFECTS value. Only
            // the selected entry's EffectCommand is used when the job string is built.
            this.AnalogEffects = new ObservableCollection<IP2EffectsViewModel>();
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.PRINT_100));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.AGFA_OPTIMA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.EPP_HIGH_CONTRAST_CYAN));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.EPP_HIGH_CONTRAST_BLUE));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.FUJI_PROVIAL_100F));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.FUJI_SENSIA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.KODAK_E100S));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.OWN_VIOLET));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LOMO_AGFA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LOMO_FUJI));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LOMO_KONICA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.TECHNICOLOR_PROCESS2STRIP));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.HELGA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.TEJAS));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.KAIMAL));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.ALFRED));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LUCIFER));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.VIOLET));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.JIMMY));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LORD_KELVIN));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.X_PRO_II));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.SUTRO));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.LOMO_FI));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.APOLLO));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.EARLYBIRD));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.TOASTER));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.POPROCKET));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.YRL_1977));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.POLAROID));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.POLA600));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.HOLGA_SEPIA));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.WARM_GREEN));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.CYAN_SPOT));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.VIAN_CROSSED));
            AnalogEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.SEPIA));

            // Black-and-white entries, picked through SelectedBlackWhiteEffect and written before
            // the analog effect.
            this.BlackWhiteEffects = new ObservableCollection<IP2EffectsViewModel>();
            BlackWhiteEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.KODAK_PLUS_X125));
            BlackWhiteEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.AGFA_APX_100));
            BlackWhiteEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.KODAK_PANATOM_X));
            BlackWhiteEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.POLA_PAN));

            // Distortion entries, picked through SelectedDistortionEffect and written after the
            // analog effect.
            this.DistortionEffects = new ObservableCollection<IP2EffectsViewModel>();
            DistortionEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.DISTORTION_GRAIN_FAT));
            DistortionEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.DISTORTION_GRAIN_REGULAR));
            DistortionEffects.Add(new IP2EffectsViewModel(this, IP2EFFECTS.DISTORTION_GRAIN_FRACTAL));

            // Borders needs no assignment first, because its field initializer already created the
            // collection.
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_FILM_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_FILM_0002));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_FILM_0003));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0002));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0003));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0004));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0005));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_GRUNGE_0006));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_HOLGA_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_HOLGA_0002));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_PICTUREFRAME_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_POLAROID_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_POLAROID_0002));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_WOODFRAME_0001));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_WOODFRAME_0002));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_WOODFRAME_0003));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_WOODFRAME_0004));
            this.Borders.Add(new IP2EffectsViewModel(this, IP2EFFECTS.BORDERS_WOODFRAME_0005));
        }

        ///! ***********************************************************************************************!
        //                                     P R O P E R T Y  CHANGED

        private void IP2JobViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for every change notification this object raises, whichever property it names.
            // The profile is rebuilt first, then a full refresh starts. A setter that assigns
            // other properties, such as CutIsEnabled switched off, reaches this handler once for
            // each assignment.
            imagesViewModel.CurrentXmlProfile = GetCurrentJob();
            // RefreshCurrent builds the same command string again on its own before starting the
            // transformation.
            RefreshCurrent();
        }

        #endregion constructors

        #region public properties

        /// <summary>
        /// is the negative filter activated?
        /// </summary>
        public bool NegativeIsEnabled
        {
            get
            {
                return _negativeIsEnabled;
            }
            set
            {
                _negativeIsEnabled = value;
                this.OnPropertyChanged("NegativeIsEnabled");
            }
        }

        /// <summary>
        /// Only meaningful together with NegativeIsEnabled: GetCurrentJob needs both to write the
        /// invert element.
        /// </summary>
        public bool InvertNegativeIsEnabled
        {
            get
            {
                return this._invertNegativeIsEnabled;
            }
            set
            {
                this._invertNegativeIsEnabled = value;
                this.OnPropertyChanged("InvertNegativeIsEnabled");
            }
        }

        public bool TiltShiftIsEnabled
        {
            get
            {
                return _tiltShiftIsEnabled;
            }
            set
            {
                _tiltShiftIsEnabled = value;
                this.OnPropertyChanged("TiltShiftIsEnabled");
            }
        }

        /// <summary>
        /// This flag, not TiltShiftIsEnabled, decides whether GetCurrentJob writes the tilt-shift
        /// element. Reset switches it off.
        /// </summary>
        public bool TiltShiftIsTechnicalEnabled
        {
            get
            {
                return _tiltShiftIsTechnicalEnabled;
            }
            set
            {
                _tiltShiftIsTechnicalEnabled = value;
                this.OnPropertyChanged("TiltShiftIsTechnicalEnabled");
            }
        }
        
        public bool TiltShiftUndoIsEnabled
        {
            get
            {
                return this._tiltShiftUndoIsEnabled;
            }
            set
            {
                this._tiltShiftUndoIsEnabled = value;
                this.OnPropertyChanged("TiltShiftUndoIsEnabled");
            }
        }

        public double TiltShiftBlurRadius
        {
            get
            {
                return this._tiltShiftBlurRadius;
            }
            set
            {
                this._tiltShiftBlurRadius = value;
                this.OnPropertyChanged("TiltShiftBlurRadius");
            }
        }

        public double TiltShiftBorderSize
        {
            get
            {
                return this._tiltShiftBorderSize;
            }
            set
            {
                this._tiltShiftBorderSize = value;
                this.OnPropertyChanged("TiltShiftBorderSize");
            }
        }
        
        /// <summary>
        /// Width of the focus rectangle written into focused-rect inside the tilt-shift element. X,
        /// Y and Height below complete that rectangle.
        /// </summary>
        public int TiltShiftWidth
        {
            get
            {
                return this._tiltShiftWidth;
            }
            set
            {
                this._tiltShiftWidth = value;
                this.OnPropertyChanged("TiltShiftWidth");
            }
        }

        public int TiltShiftHeight
        {
            get
            {
                return this._tiltShiftHeight;
            }
            set
            {
                this._tiltShiftHeight = value;
                this.OnPropertyChanged("TiltShiftHeight");
            }
        }

        public int TiltShiftX
        {
            get
            {
                return this._tiltShiftX;
            }
            set
            {
                this._tiltShiftX = value;
                this.OnPropertyChanged("TiltShiftX");
            }
        }

        public int TiltShiftY
        {
            get
            {
                return this._tiltShiftY;
            }
            set
            {
                this._tiltShiftY = value;
                this.OnPropertyChanged("TiltShiftY");
            }
        }

        /// <summary>
        /// Gates the reduce-noise block together with ArtefactsIsEnabled. Both must be on, and the
        /// artefact value must be above 0, for the element to be written.
        /// </summary>
        public bool RepairIsEnabled
        {
            get
            {
                return this._repairIsEnabled;
            }
            set
            {
                this._repairIsEnabled = value;
                this.OnPropertyChanged("RepairIsEnabled");
            }
        }

        public bool AutoRepairIsEnabled
        {
            get
            {
                return this._autoRepairIsEnabled;
            }
            set
            {
                this._autoRepairIsEnabled = value;
                this.OnPropertyChanged("AutoRepairIsEnabled");
            }
        }

        public bool AutoRepairIsVisible
        {
            get
            {
                return this._autoRepairIsVisible;
            }
            set
            {
                this._autoRepairIsVisible = value;
                this.OnPropertyChanged("AutoRepairIsVisible");
            }
        }

        public bool ArtefactsIsEnabled
        {
            get
            {
                return this._artefactsIsEnabled;
            }
            set
            {
                this._artefactsIsEnabled = value;
                this.OnPropertyChanged("ArtefactsIsEnabled");
            }
        }

        public bool NoiseIsEnabled
        {
            get
            {
                return this._noiseIsEnabled;
            }
            set
            {
                this._noiseIsEnabled = value;
                this.OnPropertyChanged("NoiseIsEnabled");
            }
        }

        public int NoiseValue
        {
            get
            {
                return this._noiseValue;
            }
            set
            {
                this._noiseValue = value;
                this.OnPropertyChanged("NoiseValue");
            }
        }

        public int NoiseMaxValue
        {
            get
            {
                return this._noiseMaxValue;
            }
            set
            {
                this._noiseMaxValue = value;
                this.OnPropertyChanged("NoiseMaxValue");
            }
        }

        public int NoiseMinValue
        {
            get
            {
                return this._noiseMinValue;
            }
            set
            {
                this._noiseMinValue = value;
                this.OnPropertyChanged("NoiseMinValue");
            }
        }

        /// <summary>
        /// Halved into reduce-intensity when GetCurrentJob runs: for example, 100 gives 50 and 30
        /// gives 15.
        /// </summary>
        public int ArtefactsValue
        {
            get
            {
                return this._artefactsValue;
            }
            set
            {
                this._artefactsValue = value;
                this.OnPropertyChanged("ArtefactsValue");
            }
        }

        public int ArtefactsMaxValue
        {
            get
            {
                return this._artefactsMaxValue;
            }
            set
            {
                this._artefactsMaxValue = value;
                this.OnPropertyChanged("ArtefactsMaxValue");
            }
        }

        public int ArtefactsMinValue
        {
            get
            {
                return this._artefactsMinValue;
            }
            set
            {
                this._artefactsMinValue = value;
                this.OnPropertyChanged("ArtefactsMinValue");
            }
        }

        /// <summary>
        /// Divided by 100 into blend-intensity. It only matters while artefacts are enabled and the
        /// artefact value is above 0.
        /// </summary>
        public int ArtefactsBlendingIntensity
        {
            get
            {
                return this._artefactsBlendingIntensity;
            }
            set
            {
                this._artefactsBlendingIntensity = value;
                this.OnPropertyChanged("ArtefactsBlendingIntensity");
            }
        }

        public int ArtefactsMinBlendingIntensity
        {
            get
            {
                return this._artefactsMinBlendingIntensity;
            }
            set
            {
                this._artefactsMinBlendingIntensity = value;
                this.OnPropertyChanged("ArtefactsMinBlendingIntensity");
            }
        }

        public int ArtefactsMaxBlendingIntensity
        {
            get
            {
                return this._artefactsMaxBlendingIntensity;
            }
            set
            {
                this._artefactsMaxBlendingIntensity = value;
                this.OnPropertyChanged("ArtefactsMaxBlendingIntensity");
            }
        }

        public bool RepairOptimizeIsEnabled
        {
            get
            {
                return this._repairOptimizeIsEnabled;
            }
            set
            {
                this._repairOptimizeIsEnabled = value;
                this.OnPropertyChanged("RepairOptimizeIsEnabled");
            }
        }
        
        /// <summary>
        /// Gates the natural-enhance step. Its field starts as true, so a new job writes that step
        /// unless this flag is cleared.
        /// </summary>
        public bool OptimizeIsEnabled
        {
            get
            {
                return this._optimizeIsEnabled;
            }
            set
            {
                this._optimizeIsEnabled = value;
                this.OnPropertyChanged("OptimizeIsEnabled");
            }           
        }

        /// <summary>
        /// While true, OptimizeValue is ignored and an intensity of 1.0 is used.
        /// </summary>
        public bool AutoOptimizeIsEnabled
        {
            get
            {
                return this._autoOptimizeIsEnabled;
            }
            set
            {
                this._autoOptimizeIsEnabled = value;
                this.OnPropertyChanged("AutoOptimizeIsEnabled");
            }
        }

        public bool AutoColorIsEnabled
        {
            get
            {
                return this._autoColorIsEnabled;
            }
            set
            {
                this._autoColorIsEnabled = value;
                this.OnPropertyChanged("AutoColorIsEnabled");
            }
        }
        /// <summary>
        /// Read only inside the optimize block. It has no effect while OptimizeIsEnabled is false.
        /// </summary>
        public bool HDRIsEnabled
        {
            get
            {
                return this._hdrIsEnabled;
            }
            set
            {
                this._hdrIsEnabled = value;
                this.OnPropertyChanged("HDRIsEnabled");
            }
        }

        ///<summary>
        /// the value of the optmize parameter
        /// </summary>
        public int OptimizeValue
        {
            get
            {
                return this._optimizeValue;
            }
            set
            {
                this._optimizeValue = value;
                this.OnPropertyChanged("OptimizeValue");
            }
        }

        /// <summary>
        /// Upper bound 200 set by the constructor. At that bound the split gives ahe-scope 2 and
        /// enhance-intensity 1.
        /// </summary>
        public int OptimizeMaxValue
        {
            get
            {
                return _optimizeMaxValue;
            }
            set
            {
                _optimizeMaxValue = value;
                this.OnPropertyChanged("OptimizeMaxValue");
            }           
        }

        public int OptimizeMinValue
        {
            get
            {
                return _optimizeMinValue;
            }
            set
            {
                _optimizeMinValue = value;
                this.OnPropertyChanged("OptimizeMinValue");
            }           
        }

        /// <summary>
        /// the value of the color balance parameter
        /// </summary>
        public int ColorValue
        {
            get
            {
                return this._colorValue;
            }
            set
            {
                this._colorValue = value;
                this.OnPropertyChanged("ColorValue");
            }
        }

        public int ColorMaxValue
        {
            get
            {
                return _colorMaxValue;
            }
            set
            {
                _colorMaxValue = value;
                this.OnPropertyChanged("ColorMaxValue");
            }           
        }

        public int ColorMinValue
        {
            get
            {
                return _colorMinValue;
            }
            set
            {
                _colorMinValue = value;
                this.OnPropertyChanged("ColorMinValue");
            }           
        }


        /// <summary>
        /// is the resize-filter enabled?
        /// </summary>
        public bool IsResizeEnabled
        {
            get
            {
                return _isResizeEnabled;
            }
            set
            {
                _isResizeEnabled = value;
                this.OnPropertyChanged("IsResizeEnabled");
            }
        }

        /// <summary>
        /// is the resize filter (using values) enabled?
        /// </summary>
        public bool ResizeTechnicalIsEnabled
        {
            get
            {
                return _resizeTechnicalIsEnabled;
            }
            set
            {
                _resizeTechnicalIsEnabled = value;
                this.OnPropertyChanged("ResizeTechnicalIsEnabled");
            }
        }

        /// <summary>
        /// width of the resize image
        /// </summary>
        public double ResizeScaleWidth
        {
            get
            {
                return _resizeScaleWidth;
            }
            set
            {
                _resizeScaleWidth = value;
                this.OnPropertyChanged("ResizeScaleWidth");
            }
        }

        /// <summary>
        /// height of the resize image
        /// </summary>
        public double ResizeScaleHeight
        {
            get
            {
                return _resizeScaleHeight;
            }
            set
            {
                _resizeScaleHeight = value;
                this.OnPropertyChanged("ResizeScaleHeight");
            }
        }
        
        /// <summary>
        /// Compared only with PIXEL. Every other value selects the percentage form of the resize
        /// element.
        /// </summary>
        public IP2RESIZEPARAMS ResizeParams
        {
            get
            {
                return this._resizeParams;
            }
            set
            {
                this._resizeParams = value;
                this.OnPropertyChanged("ResizeParams");
            }
        }

        public IP2INTERPOLATIONS ResizeInterpolation
        {
            get
            {
                return this._resizeInterpolation;
            }
            set
            {
                this._resizeInterpolation = value;
                this.OnPropertyChanged("ResizeInterpolation");
            }
        }
        
        /// <summary>
        /// Given in percent. GetCurrentJob divides it by 100, so 80 becomes intensity 0.8.
        /// </summary>
        public double RedEyesIntensity
        {
            get
            {
                return _redEyesIntensity;
            }
            set
            {
                _redEyesIntensity = value;
                this.OnPropertyChanged("RedEyesIntensity");
            }
        }

        public bool RedEyesUndoIsEnabled
        {
            get
            {
                return this._redEyesUndoIsEnabled;
            }
            set
            {
                this._redEyesUndoIsEnabled = value;
                this.OnPropertyChanged("RedEyesUndoIsEnabled");
            }
        }

        public int RedEyesBorderWidth
        {
            get
            {
                return this._redEyesBorderWidth;
            }
            set
            {
                this._redEyesBorderWidth = value;
                this.OnPropertyChanged("RedEyesBorderWidth");
            }
        }

        /// <summary>
        /// When this is on and RedEyesValues is empty, the remove-red-eyes element is still
        /// written, just with no ellipse inside it.
        /// </summary>
        public bool RedEyesIsEnabled
        {
            get
            {
                return _redEyesIsEnabled;
            }
            set
            {
                _redEyesIsEnabled = value;
                this.OnPropertyChanged("RedEyesIsEnabled");
            }
        }

        /// <summary>
        /// Replacing the whole list raises one notification. Entries added to the current list in
        /// place are picked up only by the next rebuild that some other change triggers.
        /// </summary>
        public IList<RedEyeValueContainer> RedEyesValues
        {
            get
            {
                return _redEyesValues;
            }
            set
            {
                _redEyesValues = value;
                this.OnPropertyChanged("RedEyesValues");
            }
        }

        /// <summary>
        /// Switching the crop off also clears its rectangle, so a later enable without Cut writes a
        /// zero-sized impact-rect.
        /// </summary>
        public bool CutIsEnabled
        {
            get
            {
                return _cutIsEnabled;
            }
            set
            {
                _cutIsEnabled = value;

                // Zeroing goes through the properties, so each coordinate raises its own
                // notification before CutIsEnabled raises its own.
                if (!_cutIsEnabled)
                {
                    //clear the current values
                    this.CutX = 0;
                    this.CutY = 0;
                    this.CutWidth = 0;
                    this.CutHeight = 0;
                }

                this.OnPropertyChanged("CutIsEnabled");
            }
        }

        /// <summary>
        /// Setting a coordinate on its own raises a notification at once. Cut instead sets all four
        /// coordinates and notifies only through CutIsEnabled.
        /// </summary>
        public int CutX
        {
            get
            {
                return _cutX;
            }
            set
            {
                _cutX = value;
                this.OnPropertyChanged("CutX");
            }
        }
        public int CutY
        {
            get
            {
                return _cutY;
            }
            set
            {
                _cutY = value;
                this.OnPropertyChanged("CutY");
            }
        }
        public int CutWidth
        {
            get
            {
                return _cutWidth;
            }
            set
            {
                _cutWidth = value;
                this.OnPropertyChanged("CutWidth");
            }
        }
        public int CutHeight
        {
            get
            {
                return _cutHeight;
            }
            set
            {
                _cutHeight = value;
                this.OnPropertyChanged("CutHeight");
            }
        }

        /// <summary>
        /// Also serves as the CanExecute result of both rotate commands.
        /// </summary>
        public bool RotateIsEnabled
        {
            get
            {
                return _rotateIsEnabled;
            }
            set
            {
                _rotateIsEnabled = value;
                this.OnPropertyChanged("RotateIsEnabled");
            }
        }

        /// <summary>
        /// The setter does not normalise the angle. A value set directly, such as 45 or 400, is
        /// written unchanged, and 0 suppresses the rotate element in GetCurrentJob.
        /// </summary>
        public int RotateValue
        {
            get
            {
                return _rotateValue;
            }
            set
            {
                _rotateValue = value;
                this.OnPropertyChanged("RotateValue");
            }
        }

        /// <summary>
        /// The selected analog effect is written only while this flag is on and a selection exists.
        /// </summary>
        public bool IsAnalogEffectEnabled
        {
            get
            {
                return _isAnalogEffectEnabled;
            }
            set
            {
                _isAnalogEffectEnabled = value;
                    
                this.OnPropertyChanged("IsAnalogEffectEnabled");
            }
        }

        public ObservableCollection<IP2EffectsViewModel> AnalogEffects
        {
            get
            {
                return _analog_effects;
            }
            set
            {
                _analog_effects = value;
                this.OnPropertyChanged("AnalogEffects");
            }
        }

        /// <summary>
        /// Setting this raises a notification and a refresh even when the analog flag is off,
        /// although the job string then stays the same.
        /// </summary>
        public IP2EffectsViewModel SelectedAnalogEffect
        {
            get
            {
                return _selectedAnalogEffect;
            }
            set
            {
                _selectedAnalogEffect = value;

                this.OnPropertyChanged("SelectedAnalogEffect");
            }
        }

        public bool IsBlackWhiteEffectEnabled
        {
            get
            {
                return _isBlackWhiteEffectEnabled;
            }
            set
            {
                _isBlackWhiteEffectEnabled = value;
                
                
                this.OnPropertyChanged("IsBlackWhiteEffectEnabled");
            }
        }

        public ObservableCollection<IP2EffectsViewModel> BlackWhiteEffects
        {
            get
            {
                return _black_white_effects;
            }
            set
            {
                _black_white_effects = value;
                this.OnPropertyChanged("BlackWhiteEffects");
            }
        }

        /// <summary>
        /// Written before the analog effect when both are enabled, because GetCurrentJob appends
        /// black-and-white first.
        /// </summary>
        public IP2EffectsViewModel SelectedBlackWhiteEffect
        {
            get
            {
                return _selectedBlackWhiteEffect;
            }
            set
            {
                _selectedBlackWhiteEffect = value;
                this.OnPropertyChanged("SelectedBlackWhiteEffect");
            }
        }

        public bool IsDistortionEffectEnabled
        {
            get
            {
                return _isDistortionEffectEnabled;
            }
            set
            {
                _isDistortionEffectEnabled = value;
                this.OnPropertyChanged("IsDistortionEffectEnabled");
            }
        }

        public ObservableCollection<IP2EffectsViewModel> DistortionEffects
        {
            get
            {
                return _distortion_effects;
            }
            set
            {
                _distortion_effects = value;
                this.OnPropertyChanged("DistortionEffects");
            }
        }

        /// <summary>
        /// Written after the analog effect and before the border.
        /// </summary>
        public IP2EffectsViewModel SelectedDistortionEffect
        {
            get
            {
                return _selectedDistortionEffect;
            }
            set
            {
                _selectedDistortionEffect = value;
                this.OnPropertyChanged("SelectedDistortionEffect");
            }
        }

        public double DistortionEffectIntensity
        {
            get
            {
                return this._distortionEffectIntensity;
            }
            set
            {
                this._distortionEffectIntensity = value;
                this.OnPropertyChanged("DistortionEffectIntensity");
            }
        }

        /// <summary>
        /// The selected border's EffectCommand is the last piece of the full job.
        /// </summary>
        public bool BordersIsEnabled
        {
            get
            {
                return _bordersIsEnabled;
            }
            set
            {
                _bordersIsEnabled = value;
                this.OnPropertyChanged("BordersIsEnabled");
            }
        }

        /// <summary>
        /// Replacing the collection raises a notification. Entries added to it in place do not.
        /// </summary>
        public ObservableCollection<IP2EffectsViewModel> Borders
        {
            get
            {
                return _borders;
            }
            set
            {
                _borders = value;
                this.OnPropertyChanged("Borders");
            }
        }

        public IP2EffectsViewModel SelectedBorder
        {
            get
            {
                return _selectedBorder;
            }
            set
            {
                _selectedBorder = value;
                this.OnPropertyChanged("SelectedBorder");
            }
        }

        #endregion public properties
        
        #region public commands

        #region repair & optimize

        /// <summary>
        /// Created on first read and cached, so every binding gets the same instance. Its
        /// CanExecute always returns true.
        /// </summary>
        public ICommand RepairOptimizeAllCommand
        {
            get
            {
                if (_repairOptimizeAllCommand == null)
                {
                    _repairOptimizeAllCommand = new IP2RelayCommand(param => this.ExecuteRepairOptimizeAllCommand(param), param => this.CanExecuteRepairOptimizeAllCommand(param));
                }

                return _repairOptimizeAllCommand;
            }
        }

        private void ExecuteRepairOptimizeAllCommand(Object parameter)
        {
        }
        private bool CanExecuteRepairOptimizeAllCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Created lazily and cached like the other commands. Its CanExecute always returns true.
        /// </summary>
        public ICommand RepairOptimizeDefaultCommand
        {
            get
            {
                if (_repairOptimizeDefaultCommand == null)
                {
                    _repairOptimizeDefaultCommand = new IP2RelayCommand(param => this.ExecuteRepairOptimizeDefaultCommand(param), param => this.CanExecuteRepairOptimizeDefaultCommand(param));
                }

                return _repairOptimizeDefaultCommand;
            }
        }

        private void ExecuteRepairOptimizeDefaultCommand(Object parameter)
        {
        }
        private bool CanExecuteRepairOptimizeDefaultCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Created lazily and cached. Its CanExecute always returns true.
        /// </summary>
        public ICommand RepairOptimizeResetCommand
        {
            get
            {
                if (_repairOptimizeResetCommand == null)
                {
                    _repairOptimizeResetCommand = new IP2RelayCommand(param => this.ExecuteRepairOptimizeResetCommand(param), param => this.CanExecuteRepairOptimizeResetCommand(param));
                }

                return _repairOptimizeResetCommand;
            }
        }

        private void ExecuteRepairOptimizeResetCommand(Object parameter)
        {
        }
        private bool CanExecuteRepairOptimizeResetCommand(Object parameter)
        {
            return true;
        }

        #endregion repair & optimize

        #region rotate

        /// <summary>
        /// Created lazily and cached. It can execute only while RotateIsEnabled is true.
        /// </summary>
        public ICommand RotateLeftCommand
        {
            get
            {
                if (_rotateLeftCommand == null)
                {
                    _rotateLeftCommand = new IP2RelayCommand(param => this.ExecuteRotateLeftCommand(param), param => this.CanExecuteRotateLeftCommand(param));
                }

                return _rotateLeftCommand;
            }
        }

        /// <summary>
        /// Adds 90 and wraps anything at 360 or above to 0, so 270 becomes 0. A value that is not a
        /// multiple of 90, such as 300, also becomes 0 rather than 30.
        /// </summary>
        private void ExecuteRotateLeftCommand(Object parameter)
        {
            int rotation = this.RotateValue;
            rotation = rotation + 90;
            if (rotation >= 360)
            {
                rotation = 0;
            }

            // A single assignment, so each execution raises one notification and starts one
            // refresh.
            this.RotateValue = rotation;
        }
        /// <summary>
        /// Because the result depends on RotateIsEnabled, changing that flag is what enables or
        /// disables this command.
        /// </summary>
        private bool CanExecuteRotateLeftCommand(Object parameter)
        {
            return this.RotateIsEnabled;
        }

        /// <summary>
        /// Created lazily and cached. It can execute only while RotateIsEnabled is true.
        /// </summary>
        public ICommand RotateRightCommand
        {
            get
            {
                if (_rotateRightCommand == null)
                {
                    _rotateRightCommand = new IP2RelayCommand(param => this.ExecuteRotateRightCommand(param), param => this.CanExecuteRotateRightCommand(param));
                }

                return _rotateRightCommand;
            }
        }

        /// <summary>
        /// Subtracts 90 and adds 360 when the result goes negative, so 0 becomes 270 and 45 becomes
        /// 315.
        /// </summary>
        private void ExecuteRotateRightCommand(Object parameter)
        {
            int rotation = this.RotateValue;
            rotation = rotation - 90;
            if (rotation < 0)
            {
                rotation = rotation + 360;
            }
            this.RotateValue = rotation;
        }
        /// <summary>
        /// Same condition as the left rotation, so both commands are enabled and disabled together.
        /// </summary>
        private bool CanExecuteRotateRightCommand(Object parameter)
        {
            return this.RotateIsEnabled;
        }

        #endregion rotate

        #endregion public commands
                
        #region public methods        

        /// <summary>
        /// actualize the states of the filters
        /// </summary>
        /// <returns>
        /// the XML command the current job viewmodel represents
        /// </returns>
        public string GetCurrentJobForOriginalImage()
        {
            // Emits only the crop and rotate steps, crop first as in GetCurrentJob (the crop is
            // put in front of the rotation). Both steps are written even when the rotation is 0.
            string commands = "";
    
            // No resize element is added here, unlike GetCurrentJob(true).
            if (this.RotateIsEnabled)
            {
                commands += "<rotate angle=\"" + RotateValue + "\"/>";
            }
            if (this.CutIsEnabled)
            {
                // Prepending puts the crop element in front of any rotate element already in the
                // string.
                commands = "<crop><impact-rect x=\"" + CutX + "\" y=\"" + CutY + "\"" +
                  " width=\"" + CutWidth + "\" height=\"" + CutHeight + "\"/></crop>" + commands;
            }

            return commands;        
        }

        /// <returns>
        /// the XML command the current job viewmodel represents
        /// </returns>
        public string GetCurrentJob(bool bJustDimensionTransformations= false)
        {
            //NOTE: keep sequence!

            string commands = "";            

            // The order of the blocks below is the order of the elements in the string: noise,
            // enhance, red eyes, tilt shift, invert, crop, resize, rotate, then the
            // black-and-white, analog, distortion and border effects. With
            // bJustDimensionTransformations true, only crop, resize and rotate remain.
            if (this.RepairIsEnabled 
                && !bJustDimensionTransformations)
            {
                string commandNoiseArtifactReduction = "";
                // These starting values matter only in the artefacts branch. With intensity left
                // at 0 no element is written, so the 7 and the 0.8 never reach the string
                // otherwise.
                double noiseIntensity = 0.0;
                double noiseSearchSize = 7.0;
                double noiseBlendIntensity = 0.8;

                string strNoiseIntensity = "";
                string strNoiseSearchSize = "";
                string strBlendIntensity = "";

                if (this.ArtefactsIsEnabled)                
                {
                    // For example, ArtefactsValue 40 and ArtefactsBlendingIntensity 80 give
                    // reduce-intensity 20 and blend-intensity 0.8.
                    noiseIntensity = ((double)ArtefactsValue) * 0.5;
                    noiseBlendIntensity = ((double)ArtefactsBlendingIntensity) / 100.0;

                    //NOTE: restriction to [0..50]
                    if (noiseIntensity > 50) noiseIntensity = 50;

                    if (noiseSearchSize > 51) noiseSearchSize = 51;
                }

                //NOTE: restriction to at least 3, odd
               if (noiseSearchSize < 3) noiseSearchSize = 3;
                // Starting from 7, the value passes the cap and both lower bounds unchanged. Since
                // 7 is already odd, tile-size is written as 7.
                noiseSearchSize = noiseSearchSize < 1.0 ? 1 : noiseSearchSize;

                // An even size is raised by one, so 8 becomes 9. An odd size stays as it is.
                noiseSearchSize = noiseSearchSize % 2 == 0 ? noiseSearchSize + 1 : noiseSearchSize;

                //only move on if we need to call the filter
                if (noiseIntensity > 0.0 && this.ArtefactsIsEnabled)
                {
                    // double.ToString uses the current culture, so with a decimal comma 20.5
                    // becomes 20,5 and the replace turns it into 20.5 for the XML. The two values
                    // below are converted the same way.
                    strNoiseIntensity = noiseIntensity.ToString();
                    if (strNoiseIntensity != null && strNoiseIntensity.Contains(","))
                    {
                        strNoiseIntensity = strNoiseIntensity.Replace(",", ".");
                    }
                    strNoiseSearchSize = noiseSearchSize.ToString();
                    if (strNoiseSearchSize != null && strNoiseSearchSize.Contains(","))
                    {
                        strNoiseSearchSize = strNoiseSearchSize.Replace(",", ".");
                    }
                    strBlendIntensity = noiseBlendIntensity.ToString();
                    if (strBlendIntensity != null && strBlendIntensity.Contains(","))
                    {
                        strBlendIntensity = strBlendIntensity.Replace(",", ".");
                    }
                    // search-size is always written as 19, independent of any setting.
                    commandNoiseArtifactReduction = "reduce-intensity=\"" + strNoiseIntensity + "\" blend-intensity=\"" + strBlendIntensity + "\" tile-size=\"" + strNoiseSearchSize + "\"" + 
                                    " search-size=\"19\"";

                    commands = commands + "<reduce-noise " + commandNoiseArtifactReduction + "/>";
                }
            }
            if (this.OptimizeIsEnabled 
                && !bJustDimensionTransformations)
            {
                double optimizeIntensity = 0.0;
                double colorBalanceIntensity = 0.0;

                // Both starting strings are overwritten in every path below before they are used.
                string commandEffectsOptimize = "enhance-intensity=\"0.8\"";
                string commandEffectsBalance = "balance-intensity=\"0.6\"";       
                
                if (!this.AutoColorIsEnabled)
                {
                    // For example, ColorValue 60 gives 0.6, which is converted to a dot separator
                    // like the other values.
                    colorBalanceIntensity = (double) ColorValue * 0.01;

                    string strRC = colorBalanceIntensity.ToString();
                    if (strRC != null && strRC.Contains(","))
                    {
                        strRC = strRC.Replace(",", ".");
                    }

                    commandEffectsBalance = "balance-intensity=\"" + strRC + "\"";
                }
                else
                {
                    commandEffectsBalance = "balance-intensity=\"1.0\"";
                }

                // Automatic optimization ignores OptimizeValue and uses 1.0, which gives ahe-scope
                // 1 and enhance-intensity 1.
                if (!this.AutoOptimizeIsEnabled) optimizeIntensity = ((double)OptimizeValue) / 100.0;
                else optimizeIntensity = 1.0;

                // The intensity is split at 1.0: the part up to 1 becomes enhance-intensity, and
                // anything above raises ahe-scope. So 1.5 gives enhance 1 and scope 1.5, while 0.4
                // gives enhance 0.4 and scope 1.
                double intValue1 = Math.Min(optimizeIntensity, 1.0);
                string values = intValue1.ToString();
                if (values != null && values.Contains(","))
                {
                    values = values.Replace(",", ".");
                }
                double intValue2 = Math.Max(optimizeIntensity, 1.0);
                string values2 = intValue2.ToString();
                if (values2 != null && values2.Contains(","))
                {
                    values2 = values2.Replace(",", ".");
                }

                commandEffectsOptimize = "ahe-scope=\"" + values2 + "\" enhance-intensity=\"" + values + "\"";

                // One natural-enhance element carries both the enhance and the balance attributes.
                commands = commands + "<natural-enhance " + commandEffectsOptimize + " " + commandEffectsBalance + "/>";
                if (this.HDRIsEnabled)
                {
                    // HDR repeats the identical element, so the enhancement is requested twice in
                    // a row.
                    commands = commands + "<natural-enhance " + commandEffectsOptimize + " " + commandEffectsBalance + "/>";
                }
            }

            if (this.RedEyesIsEnabled 
                && !bJustDimensionTransformations)
            {
                // Formatted with the en-US number format, so no comma conversion is needed here.
                // The default 80 becomes 0.8.
                commands = commands + "<remove-red-eyes intensity=\"" + (RedEyesIntensity / 100.0).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + "\" border-width=\""
                                    + RedEyesBorderWidth + "\">";

                for (int i = 0; i < RedEyesValues.Count; i++)
                {
                    // Casting to int truncates toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
                    // Ellipses are written in list order.
                    commands = commands + "<ellipse x=\"" + (int) (RedEyesValues[i]).X + "\" y=\"" + (int) (RedEyesValues[i]).Y + "\""
                                        + " radiusX=\"" + (int) (RedEyesValues[i]).RadiusX + "\" radiusY=\"" + (int) (RedEyesValues[i]).RadiusY + "\"/>";
                }
 
                commands = commands + "</remove-red-eyes>";
            }

            if (this.TiltShiftIsTechnicalEnabled
                && !bJustDimensionTransformations)
            {
                // Both numbers are formatted in en-US style. The border size is turned from
                // percent into a fraction, so 3 becomes 0.03.
                commands = commands + "<tilt-shift blur-radius=\"" + TiltShiftBlurRadius.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + 
                                    "\" border-size-relative=\"" + (TiltShiftBorderSize / 100.0).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + "\">";
                
                // The focus rectangle goes in as integers, straight from the four tilt-shift
                // properties.
                commands = commands + "<focused-rect x=\"" + TiltShiftX + "\" y=\"" + TiltShiftY + "\" width=\"" + TiltShiftWidth + "\"" +
                                    " height=\"" + TiltShiftHeight + "\"/>";
                
                commands = commands + "</tilt-shift>";
            }

            if (this.NegativeIsEnabled
                && this.InvertNegativeIsEnabled
                && !bJustDimensionTransformations)
            {
                // Requires both negative flags. All three channels are listed inside a single
                // invert element.
                commands += "<invert><blue/> <green/> <red/></invert>";
            }

            // Not gated by bJustDimensionTransformations, so the crop appears in both the full and
            // the dimension-only job.
            if (this.CutIsEnabled)
            {
                    commands = commands + "<crop><impact-rect x=\"" + CutX + "\" y=\"" + CutY + "\"" +
                      " width=\"" + CutWidth + "\" height=\"" + CutHeight + "\"/></crop>";
            }

            if (this.IsResizeEnabled
                && this.ResizeTechnicalIsEnabled)
            {
                // The method string comes from the chosen interpolation and is used in both resize
                // forms.
                string resizeMethod = IP2InterpolationsExtensions.GetInterpolationCommand(ResizeInterpolation);

                // Pixel mode truncates the stored doubles to integers; note that height is written
                // before width.
                if (this.ResizeParams == IP2RESIZEPARAMS.PIXEL)
                {
                    commands = commands + "<resize height=\"" + (int) ResizeScaleHeight + "\" width=\"" + (int) ResizeScaleWidth + "\" method=\"" + resizeMethod + "\"/>";                
                }
                else
                {
                    // Percentages become factors, so 50 and 200 give scaleY 0.5 and scaleX 2,
                    // formatted in en-US style.
                    double scaleY = ResizeScaleHeight / 100.0;
                    double scaleX = ResizeScaleWidth / 100.0;
                    commands = commands + "<resize scaleY=\"" + scaleY.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + "\" scaleX=\""
                                        + scaleX.ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + "\" method=\"" + resizeMethod + "\"/>";
                }
            }

            // An angle of 0 writes nothing here, unlike GetCurrentJobForOriginalImage.
            if (this.RotateIsEnabled
                && RotateValue != 0)
            {
                commands = commands + "<rotate angle=\"" + RotateValue + "\"/>";
            }

            // The effect blocks each need their flag, a non-null selection and a full job. Their
            // fixed order makes black-and-white come before analog, distortion and border.
            if (this.IsBlackWhiteEffectEnabled
                && this.SelectedBlackWhiteEffect != null
                && !bJustDimensionTransformations)
            {
                commands = commands + this.SelectedBlackWhiteEffect.EffectCommand;
            }
            if (this.IsAnalogEffectEnabled
                && this.SelectedAnalogEffect != null
                && !bJustDimensionTransformations)
            {
                commands = commands + this.SelectedAnalogEffect.EffectCommand;
            }
            if (this.IsDistortionEffectEnabled
                && this.SelectedDistortionEffect != null
                && !bJustDimensionTransformations)
            {
                commands = commands + this.SelectedDistortionEffect.EffectCommand;
            }
            if (this.BordersIsEnabled
                && this.SelectedBorder != null
                && !bJustDimensionTransformations)
            {
                commands = commands + this.SelectedBorder.EffectCommand;
            }

            // Every string built here, including the dimension-only one, is sent to the shared
            // tracer at Verbose level with id 2.
            AppHelper.Instance.Tracer.TraceData(TraceEventType.Verbose, 2, commands);

            return commands;
        }

        /// <summary>
        /// the per-image options back to their defaults, for a newly loaded image
        /// </summary>
        public void Reset()
        {
            // Each assignment goes through a notifying setter, and switching the crop off also
            // zeroes its rectangle. Filter, colour and effect settings are not touched, so they
            // carry over to the next image.
            this.RotateValue = 0;
            this.CutIsEnabled = false;
            this.RedEyesValues = new List<RedEyeValueContainer>();
            this.TiltShiftIsTechnicalEnabled = false;
        }

        /// <summary>
        /// crop the image to the given rectangle
        /// </summary>
        public void Cut(int x, int y, int width, int height)
        {
            // The fields are written directly, so the four coordinates raise no notifications. The
            // single CutIsEnabled assignment below then notifies once, with the whole rectangle
            // already in place.
            _cutX = x;
            _cutY = y;
            _cutWidth = width;
            _cutHeight = height;

            // Assigning true again still raises a notification, so a second Cut while cropping is
            // already on also refreshes the job.
            CutIsEnabled = true;
        }

        /// <summary>
        /// re-calculate all filters
        /// </summary>
        public void RefreshCurrent()
        {
            // The full job, including colour, repair and effect filters, not only the dimension
            // steps.
            string commands = this.GetCurrentJob();

            // The handler is attached once: a refresh first detaches the one an earlier refresh
            // left. The handler then starts the original-image preview with the dimension-only
            // command.
            imagesViewModel.OnTransformationSucceeded -= new IP2ImagesViewModel.LoadingEventHandler(ImagesViewModel_OnTransformationSucceeded);
            imagesViewModel.OnTransformationSucceeded += new IP2ImagesViewModel.LoadingEventHandler(ImagesViewModel_OnTransformationSucceeded);

            // Runs on imagesViewModel.CurrentImage. The handler attached above continues with the
            // original image once this transformation succeeds.
            imagesViewModel.StartTransformation(imagesViewModel.CurrentImage, commands);
        }

        ///! ***********************************************************************************************!
        //                                       T R A N S F O R M A T I O N S

        private void ImagesViewModel_OnTransformationSucceeded(object sender, IP2ImageViewModel imageViewModel, string path)
        {
            // The dimension-only job holds crop, resize and rotate. The original-image
            // transformation therefore gets the same geometry without any tonal filter or effect.
            string originalCommands = this.GetCurrentJob(true);

            // Removal by an equal delegate detaches the subscription added in RefreshCurrent.
            imagesViewModel.OnTransformationSucceeded -= new IP2ImagesViewModel.LoadingEventHandler(ImagesViewModel_OnTransformationSucceeded);
            // Uses the same CurrentImage as the full transformation, so both results describe the
            // same picture.
            imagesViewModel.StartTransformationOriginal(imagesViewModel.CurrentImage, originalCommands);
        }

        #endregion public methods
    }
}
