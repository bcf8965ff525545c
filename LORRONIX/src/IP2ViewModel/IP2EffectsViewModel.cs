/*
 * Wraps a single IP2EFFECTS value so a view can bind to a translated display name and to a command
 * string for that effect. Setting Effect raises change notifications for Effect, EffectName and
 * EffectCommand, because the last two are computed on each read and have no storage of their own.
 * EffectCommand returns one of four kinds of value: an empty string for NONE, a self-closing
 * element for film-style filters, a grain element whose intensity is read from the job view model,
 * or a pack URI to an SVG border.
 */
using System;
using System.Windows;
using Ralbevel.Localization;
using System.Globalization;
using IP2BaseViewModel = PhotoBoost.ObservableObject;

namespace IP2ViewModel
{
    class IP2EffectsViewModel : IP2BaseViewModel
    {
        /// <summary>
        /// Only the grain cases of EffectCommand read this, so an instance built with the
        /// parameterless constructor, where it stays null, must not carry a grain effect.
        /// </summary>
        private IP2JobViewModel jobViewModel;
        /// <summary>
        /// Leaves jobViewModel null and Effect at the enum's default value, with no notifications
        /// raised.
        /// </summary>
        public IP2EffectsViewModel() { }
        public IP2EffectsViewModel(IP2JobViewModel jobViewModel, IP2EFFECTS effect)
        {
            this.jobViewModel = jobViewModel;
            // Assigned through the property rather than the field so the three change
            // notifications fire.
            this.Effect = effect;
        }

        private IP2EFFECTS _effect;
        public IP2EFFECTS Effect
        {
            get { return _effect; }
            set
            {
                // There is no equality check, so assigning the current value again still raises
                // all three notifications.
                _effect = value;
                OnPropertyChanged("Effect");
                OnPropertyChanged("EffectName");
                OnPropertyChanged("EffectCommand");
            }
        }

        /// <summary>
        /// The translation key is built from the enum member name, e.g. SEPIA gives
        /// "IDS_TXT_P0_EFFECTS_SEPIA". For a value with no named member, Enum.GetName returns null
        /// and the key is just the prefix.
        /// </summary>
        public string EffectName { get { return TranslationManager.Instance.Translate("IDS_TXT_P0_EFFECTS_" + Enum.GetName(Effect.GetType(), Effect)).ToString(); } }

        public string EffectCommand
        {
            get
            {
                // Base pack URI for SVG frame resources in the application package; only the
                // border cases use it.
                string borderCollectionAdress = @"pack://application:,,,/Images/Frames/";
                switch (Effect)
                {
                    // NONE gives an empty string, which is distinct from the null returned for
                    // values with no case.
                    case IP2EFFECTS.NONE: return "";
                    case IP2EFFECTS.KODAK_PLUS_X125: return @"<KodakPlusX125/>";
                    case IP2EFFECTS.AGFA_APX_100: return @"<AgfaApx100/>";
                    case IP2EFFECTS.KODAK_PANATOM_X: return @"<KodakPanatomX/>";
                    case IP2EFFECTS.POLA_PAN: return @"<PolaPan/>";
                    case IP2EFFECTS.PRINT_100: return @"<Print100/>";
                    case IP2EFFECTS.AGFA_OPTIMA: return @"<AgfaOptima/>";
                    case IP2EFFECTS.EPP_HIGH_CONTRAST_CYAN: return @"<EppHighContrastCyan/>";
                    case IP2EFFECTS.EPP_HIGH_CONTRAST_BLUE: return @"<EppHighContrastBlue/>";
                    case IP2EFFECTS.FUJI_PROVIAL_100F: return @"<FujiProvia100F/>";
                    case IP2EFFECTS.FUJI_SENSIA: return @"<FujiSensia/>";
                    case IP2EFFECTS.KODAK_E100S: return @"<KodakE100S/>";
                    case IP2EFFECTS.OWN_VIOLET: return @"<OwnViolet/>";
                    case IP2EFFECTS.LOMO_AGFA: return @"<LomoAgfa/>";
                    case IP2EFFECTS.LOMO_FUJI: return @"<LomoFuji/>";
                    case IP2EFFECTS.LOMO_KONICA: return @"<LomoKonica/>";
                    case IP2EFFECTS.TECHNICOLOR_PROCESS2STRIP: return @"<TechnicolorProcess2Strip/>";
                    case IP2EFFECTS.HELGA: return @"<Helga/>";
                    case IP2EFFECTS.TEJAS: return @"<Tejas/>";
                    case IP2EFFECTS.KAIMAL: return @"<Kaimal/>";
                    case IP2EFFECTS.ALFRED: return @"<Alfred/>";
                    case IP2EFFECTS.LUCIFER: return @"<Lucifer/>";
                    case IP2EFFECTS.VIOLET: return @"<Violet/>";
                    case IP2EFFECTS.JIMMY: return @"<Jimmy/>";
                    case IP2EFFECTS.LORD_KELVIN: return @"<LordKelvin/>";
                    case IP2EFFECTS.X_PRO_II: return @"<XProII/>";
                    case IP2EFFECTS.SUTRO: return @"<Sutro/>";
                    case IP2EFFECTS.LOMO_FI: return @"<LomoFi/>";
                    case IP2EFFECTS.APOLLO: return @"<Apollo/>";
                    case IP2EFFECTS.EARLYBIRD: return @"<Earlybird/>";
                    case IP2EFFECTS.TOASTER: return @"<Toaster/>";
                    case IP2EFFECTS.POPROCKET: return @"<Poprocket/>";
                    case IP2EFFECTS.YRL_1977: return @"<Yr1977/>";
                    case IP2EFFECTS.POLAROID: return @"<Polaroid/>";
                    case IP2EFFECTS.POLA600: return @"<Pola600/>";
                    case IP2EFFECTS.HOLGA_SEPIA: return @"<HolgaSepia/>";
                    case IP2EFFECTS.VIAN_CROSSED: return @"<VignCrossed/>";
                    case IP2EFFECTS.WARM_GREEN: return @"<WarmGreen/>";
                    case IP2EFFECTS.CYAN_SPOT: return @"<CyanSpot/>";
                    // Sepia uses a fixed intensity written into the literal, unlike the grain
                    // effects, whose intensity comes from the job.
                    case IP2EFFECTS.SEPIA: return @"<Sepia intensity=""0.33""/>";

                    // The intensity is treated as a percentage and scaled to a fraction, so 50
                    // gives "<grain-fat intensity="0.5"/>". Formatting with en-US keeps a dot as
                    // the decimal separator even under cultures such as de-DE, which would
                    // otherwise write "0,5".
                    case IP2EFFECTS.DISTORTION_GRAIN_FAT: return @"<grain-fat intensity=""" + (jobViewModel.DistortionEffectIntensity / 100.0).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + @"""/>";
                    case IP2EFFECTS.DISTORTION_GRAIN_FRACTAL: return @"<grain-fractal intensity=""" + (jobViewModel.DistortionEffectIntensity / 100.0).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + @"""/>";
                    case IP2EFFECTS.DISTORTION_GRAIN_REGULAR: return @"<grain-regular intensity=""" + (jobViewModel.DistortionEffectIntensity / 100.0).ToString(CultureInfo.GetCultureInfo("en-US").NumberFormat) + @"""/>";

                    case IP2EFFECTS.BORDERS_FILM_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_FILM_0001.svg";
                    case IP2EFFECTS.BORDERS_FILM_0002: return borderCollectionAdress + @"VPL_EFFT_BORDER_FILM_0002.svg";
                    case IP2EFFECTS.BORDERS_FILM_0003: return borderCollectionAdress + @"VPL_EFFT_BORDER_FILM_0003.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0001.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0002: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0002.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0003: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0003.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0004: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0004.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0005: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0005.svg";
                    case IP2EFFECTS.BORDERS_GRUNGE_0006: return borderCollectionAdress + @"VPL_EFFT_BORDER_GRUNGE_0006.svg";
                    case IP2EFFECTS.BORDERS_HOLGA_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_HOLGA_0001.svg";
                    case IP2EFFECTS.BORDERS_HOLGA_0002: return borderCollectionAdress + @"VPL_EFFT_BORDER_HOLGA_0002.svg";
                    case IP2EFFECTS.BORDERS_PICTUREFRAME_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_PICTUREFRAME_0001.svg";
                    case IP2EFFECTS.BORDERS_POLAROID_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_POLAROID_0001.svg";
                    case IP2EFFECTS.BORDERS_POLAROID_0002: return borderCollectionAdress + @"VPL_EFFT_BORDER_POLAROID_0002.svg";
                    case IP2EFFECTS.BORDERS_WOODFRAME_0001: return borderCollectionAdress + @"VPL_EFFT_BORDER_WOODFRAME_0001.svg";
                    case IP2EFFECTS.BORDERS_WOODFRAME_0002: return borderCollectionAdress + @"VPL_EFFT_BORDER_WOODFRAME_0002.svg";
                    case IP2EFFECTS.BORDERS_WOODFRAME_0003: return borderCollectionAdress + @"VPL_EFFT_BORDER_WOODFRAME_0003.svg";
                    case IP2EFFECTS.BORDERS_WOODFRAME_0004: return borderCollectionAdress + @"VPL_EFFT_BORDER_WOODFRAME_0004.svg";
                    case IP2EFFECTS.BORDERS_WOODFRAME_0005: return borderCollectionAdress + @"VPL_EFFT_BORDER_WOODFRAME_0005.svg";

                    // Any enum value without a case, including numeric values that have no named
                    // member, yields null.
                    default:
                        return null;
                }
            }
        }

    }
}
