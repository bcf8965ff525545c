using System;
using LORRONIX.ImageProcessor2.Interop;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PhotoBoost.Tests")]

namespace IP2ViewModel
{
    /// <summary>
    /// Where an error of the image pipeline came from.
    /// </summary>
    public enum IP2Error
    {
        INITIALIZE_HDX4IMAGEPROCESSOR2,
        LOADING_IMAGE,
        SAVING_IMAGE,
        EXECUTING,
        BATCH
    }

    /// <summary>
    /// What a batch does with its images; it decides which stages the batch processor approves.
    /// </summary>
    public enum IP2BatchType
    {
        GENERATING_THUMBNAIL,
        SAVING,
        TRANSORMING
    }

    /// <summary>
    /// The effects; each name is also the suffix of its translation key IDS_TXT_P0_EFFECTS_&lt;NAME&gt;.
    /// </summary>
    public enum IP2EFFECTS
    {
        NONE,
        KODAK_PLUS_X125, AGFA_APX_100, KODAK_PANATOM_X, POLA_PAN,
        PRINT_100, AGFA_OPTIMA, EPP_HIGH_CONTRAST_CYAN, EPP_HIGH_CONTRAST_BLUE, FUJI_PROVIAL_100F,
        FUJI_SENSIA, KODAK_E100S, OWN_VIOLET, LOMO_AGFA, LOMO_FUJI, LOMO_KONICA,
        TECHNICOLOR_PROCESS2STRIP, HELGA, TEJAS, KAIMAL, ALFRED, LUCIFER, VIOLET, JIMMY, LORD_KELVIN,
        X_PRO_II, SUTRO, LOMO_FI, APOLLO, EARLYBIRD, TOASTER, POPROCKET, YRL_1977, POLAROID, POLA600,
        HOLGA_SEPIA, VIAN_CROSSED, WARM_GREEN, CYAN_SPOT, SEPIA,
        DISTORTION_GRAIN_FAT, DISTORTION_GRAIN_FRACTAL, DISTORTION_GRAIN_REGULAR,
        BORDERS_FILM_0001, BORDERS_FILM_0002, BORDERS_FILM_0003,
        BORDERS_GRUNGE_0001, BORDERS_GRUNGE_0002, BORDERS_GRUNGE_0003, BORDERS_GRUNGE_0004,
        BORDERS_GRUNGE_0005, BORDERS_GRUNGE_0006, BORDERS_HOLGA_0001, BORDERS_HOLGA_0002,
        BORDERS_PICTUREFRAME_0001, BORDERS_POLAROID_0001, BORDERS_POLAROID_0002,
        BORDERS_WOODFRAME_0001, BORDERS_WOODFRAME_0002, BORDERS_WOODFRAME_0003,
        BORDERS_WOODFRAME_0004, BORDERS_WOODFRAME_0005
    }

    public enum IP2INTERPOLATIONS
    {
        NEAREST,
        LINEAR,
        CUBIC2P_BSPLINE,
        CUBIC2P_CATMULLROM,
        CUBIC2P_B05C03,
        LANCZOS,
        LANCZOS_SMOOTH,
        LANCZOS_ANTIALIAS
    }

    /// <summary>
    /// How the resize sizes are given: PIXEL in pixels, any other value in percent.
    /// </summary>
    public enum IP2RESIZEPARAMS
    {
        PIXEL
    }

    /// <summary>
    /// An error of the image pipeline, as the asynchronous operations report it.
    /// </summary>
    internal struct IP2ErrorInformation
    {
        public IP2Error error;
        public ResultCode imageProcessorResultCode;
        public Exception ex;
        public IP2ImageViewModel imageViewModel;
    }

    /// <summary>
    /// An IP2ErrorInformation's values as the main view model's error handler reads them.
    /// </summary>
    internal class ProcessingErrorEventArgs : EventArgs
    {
        public ProcessingErrorEventArgs(IP2ErrorInformation error)
        {
            Error = error.error;
            HResult = error.imageProcessorResultCode;
            Exception = error.ex;
        }

        public IP2Error Error { get; private set; }
        public ResultCode HResult { get; private set; }
        public Exception Exception { get; private set; }
    }
}
