/* ==============================================================================
 * Class ConvertPhotoView
 * ============================================================================ */
using TorsaVan.ViewModel;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaVan.View
{
/* ==============================================================================
 * ConvertPhotoView <UserControl>
 * ============================================================================ */
public partial class ConvertPhotoView : UserControl
{
    /// <summary>
    /// Grid-space point that was at the viewport centre when the zoom slider last changed; the
    /// scroll handler uses it to keep that point centred when no wheel position is pending.
    /// </summary>
    private Point? lastCenterPositionOnTarget;

    /// <summary>
    /// Cursor position over the original grid, recorded just before a wheel zoom; the next extent
    /// change uses it once to keep that point under the cursor, then clears it.
    /// </summary>
    private Point? lastMousePositionOnTarget;

    /// <summary>
    /// Anchor of the current pan drag, measured in scrollSplitOriginal coordinates; null whenever
    /// no drag is in progress.
    /// </summary>
    private Point? lastDragPoint;

    public ConvertPhotoView()
    {
        // Constructor

        InitializeComponent();
        pathTriangle.Visibility = Visibility.Hidden;

        // Re-running the fit logic after a language switch rewrites the percentage text in the new
        // number format, but only when ResetZoomScale's first branch applies (zoom at fit level or
        // minimum still 0).
        Ralbevel.Localization.TranslationManager.Instance.LanguageChanged += Instance_LanguageChanged;
    }

    private void Instance_LanguageChanged(object sender, EventArgs e)
    {
        ResetZoomScale(false);
    }

    /// <summary>
    /// The value is pushed only on left-button release, so the view model gets one value per drag
    /// instead of every intermediate step; the int cast truncates, e.g. 3.7 becomes 3.
    /// </summary>
    private void OptimizeSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Update slider value to ViewModel

        Slider slider = (Slider)sender;
        MainViewModel viewModel = (MainViewModel)DataContext;

        if (slider != null && viewModel != null)
            viewModel.JobViewModel.OptimizeValue = (int)slider.Value;
    }

    /// <summary>
    /// Same release-time push as the optimize slider, writing to ColorValue.
    /// </summary>
    private void OptimizeColorSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Update slider value to ViewModel

        Slider slider = (Slider)sender;
        MainViewModel viewModel = (MainViewModel)DataContext;

        if (slider != null && viewModel != null)
            viewModel.JobViewModel.ColorValue = (int)slider.Value;
    }

    /// <summary>
    /// Same release-time push, writing to ArtefactsValue.
    /// </summary>
    private void RepairArtefactsSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Update slider value to ViewModel

        Slider slider = (Slider)sender;
        MainViewModel viewModel = (MainViewModel)DataContext;

        if (slider != null && viewModel != null)
            viewModel.JobViewModel.ArtefactsValue = (int)slider.Value;
    }

    /// <summary>
    /// Same release-time push, writing to NoiseValue.
    /// </summary>
    private void RepairNoiseSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Update slider value to ViewModel

        Slider slider = (Slider)sender;
        MainViewModel viewModel = (MainViewModel)DataContext;

        if (slider != null && viewModel != null)
            viewModel.JobViewModel.NoiseValue = (int)slider.Value;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // UserControl_Loaded

        ResetZoomScale(false);
    }

    /// <summary>Reset zoom scale to best image fit</summary>
    /// <param name="newImage">Update values always on True</param>
    public void ResetZoomScale(Boolean newImage = false)
    {
        // Refits when the zoom sits at the fit level, when the minimum is still 0 (no fit computed
        // yet), or when the caller forces it for a new image; otherwise a zoomed-in view is
        // rescaled in the else branch.
        if (sliderScroll.Minimum == sliderScroll.Value || sliderScroll.Minimum == 0 || newImage)
        {
            // Minimum == Value: After resize or if no image is open

            MainViewModel viewModel = (MainViewModel)DataContext;
            // Without a DataContext there is no image size to fit against, so the slider range
            // stays as it is.
            if (viewModel == null)
                return;

            // If image loaded
            if (viewModel.OriginalImage != null)
            {
                Double zoomX = scrollSplitOriginal.ActualWidth / viewModel.OriginalImage.Width;
                Double zoomY = scrollSplitOriginal.ActualHeight / viewModel.OriginalImage.Height;
                // The smaller ratio lets the whole image fit in both directions: a 4000x2000 image
                // in an 800x600 viewer gives 0.2 and 0.3, so the zoom is 0.2.
                Double zoom = Math.Min(zoomX, zoomY);

                sliderScroll.Minimum = zoom; // Image fits from 0% to 100% in ScrollViewer
                // The range spans from the fit zoom to 18 times it; with fit 0.2 the maximum is
                // 3.6.
                sliderScroll.Maximum = zoom * 18; // 18x, best size on 4K display
                sliderScroll.Value = zoom;

                scaleTransformOriginal.ScaleX = zoom;
                scaleTransformOriginal.ScaleY = zoom;

                scaleTransformPreview.ScaleX = zoom;
                scaleTransformPreview.ScaleY = zoom;

                // Scale 1.0 reads as 100 %, so fit 0.2 shows "20 %", formatted with the current
                // language's number format.
                percentScrollValue.Text = ((zoom / 1.0) * 100.0).ToString("0.#", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat)
                                        + " %";
            }
        }
        else if (sliderScroll.Value > sliderScroll.Minimum)
        {
            // In normal window it is only possible to make image bigger, not smaller
            MainViewModel viewModel = (MainViewModel)DataContext;

            // If image loaded
            if (viewModel.OriginalImage != null)
            {
                Double zoomX = scrollSplitOriginal.ActualWidth / viewModel.OriginalImage.Width;
                Double zoomY = scrollSplitOriginal.ActualHeight / viewModel.OriginalImage.Height;
                Double minZoom = Math.Min(zoomX, zoomY);

                // Keeps the zoom as a fraction of the old maximum: with max 4.5 and value 1.5,
                // facVal is 3, so a new fit of 0.2 (maximum 3.6) gives 1.2; at facVal 1 (already at
                // maximum) the value stays at the new maximum.
                Double facVal = sliderScroll.Maximum / sliderScroll.Value;
                // At facVal 1 the new maximum is used directly, so a view zoomed all the way in
                // stays at the maximum after the resize.
                Double newValue = facVal == 1.0 ? minZoom * 18 : minZoom * 18 / facVal;

                sliderScroll.Minimum = minZoom; // Image fits from 0% to 100% in ScrollViewer
                sliderScroll.Maximum = minZoom * 18; // 18x, best size on 4K display4K
                sliderScroll.Value = newValue;

                scaleTransformOriginal.ScaleX = newValue;
                scaleTransformOriginal.ScaleY = newValue;

                scaleTransformPreview.ScaleX = newValue;
                scaleTransformPreview.ScaleY = newValue;

                percentScrollValue.Text = ((newValue / 1.0) * 100.0).ToString("0.#", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat)
                                        + " %";
            }
        }
    }

    /// <summary>
    /// Only Return applies the typed percentage; other keys leave the text untouched.
    /// </summary>
    private void percentScrollValue_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Spaces, line breaks and the percent sign are stripped, so "150,5 %" becomes "150,5".
            String value = percentScrollValue.Text.Replace(" ", "").Replace("\n", "");
            value = value.Replace("%", "");
            String sep = Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat.NumberDecimalSeparator;
            // Both comma and dot become the current decimal separator, so either can be typed:
            // with a dot separator "150,5" becomes "150.5".
            value = value.Replace(",", sep);
            value = value.Replace(".", sep);

            try
            {
                // A text that still fails to parse throws into the empty catch below, leaving the
                // text and zoom as they were.
                Double valueZoom = Double.Parse(value, Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat);
                // Percent to scale factor: 150.5 gives 1.505, which is then clamped into the
                // slider range.
                valueZoom = valueZoom / 100;

                // Value outside Sliders? Set to min or max
                if (valueZoom < sliderScroll.Minimum)
                    valueZoom = sliderScroll.Minimum;

                else if (valueZoom > sliderScroll.Maximum)
                    valueZoom = sliderScroll.Maximum;

                // Guards the case where no fit has been computed yet and the minimum is 0, so a
                // clamped value of 0 is never applied as a scale.
                if (valueZoom > 0.0)
                {
                    sliderScroll.Value = valueZoom;

                    scaleTransformOriginal.ScaleX = valueZoom;
                    scaleTransformOriginal.ScaleY = valueZoom;

                    scaleTransformPreview.ScaleX = valueZoom;
                    scaleTransformPreview.ScaleY = valueZoom;

                    percentScrollValue.Text = ((valueZoom / 1.0) * 100.0).ToString("0.#", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat)
                                            + " %";
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Applies the new zoom to both transforms so the original and preview panes stay at the same
    /// scale.
    /// </summary>
    private void Slider_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        scaleTransformOriginal.ScaleX = e.NewValue;
        scaleTransformOriginal.ScaleY = e.NewValue;

        scaleTransformPreview.ScaleX = e.NewValue;
        scaleTransformPreview.ScaleY = e.NewValue;

        // Keep mouse centre
        Point centerOfViewport = new Point(scrollSplitOriginal.ViewportWidth / 2, scrollSplitOriginal.ViewportHeight / 2);
        // Records the viewport centre in grid coordinates before layout updates the extent, so the
        // scroll handler can shift offsets to keep that spot centred.
        lastCenterPositionOnTarget = scrollSplitOriginal.TranslatePoint(centerOfViewport, scrollGridOriginal);

        // Zoom value in %
        percentScrollValue.Text = ((scaleTransformOriginal.ScaleX / 1.0) * 100.0).ToString("0.#", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat)
                                + " %";
    }

    /// <summary>
    /// A resize refits only when the zoom is at the fit level; a zoomed-in view keeps its place
    /// relative to the new range.
    /// </summary>
    private void scrollSplitOriginal_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResetZoomScale();
    }

    private void scrollSplitPreview_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResetZoomScale();
    }

    // Zoom image with mouse wheel
    private void scrollSplitOriginal_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        MainViewModel viewModel = (MainViewModel)DataContext;
        // Without a loaded image, the wheel is not handled here.
        if (viewModel == null || !viewModel.ImageIsLoaded)
            return;

        // Stored before the slider changes so the following extent change can keep the image point
        // under the cursor fixed.
        lastMousePositionOnTarget = Mouse.GetPosition(scrollGridOriginal);

        // Each wheel notch forward adds one fit-zoom step, e.g. 0.2 to 0.4, and each notch back
        // removes one; the slider keeps the value inside its range.
        if (e.Delta > 0)
            sliderScroll.Value += sliderScroll.Minimum;

        if (e.Delta < 0)
            sliderScroll.Value -= sliderScroll.Minimum;

        // Marking the event handled stops the ScrollViewer from scrolling the content with the
        // same wheel notch.
        e.Handled = true;
    }

    // Zoom image to mouse position
    private void scrollSplitOriginal_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Only extent changes, which come from zooming, need correcting; plain scrolling leaves
        // the extent unchanged and is skipped.
        if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
        {
            Point? targetBefore = null;
            Point? targetNow = null;

            // A pending wheel position takes precedence; otherwise the last recorded viewport
            // centre is the point kept in place.
            if (!lastMousePositionOnTarget.HasValue)
            {
                if (lastCenterPositionOnTarget.HasValue)
                {
                    var centerOfViewport = new Point(scrollSplitOriginal.ViewportWidth / 2, scrollSplitOriginal.ViewportHeight / 2);
                    Point centerOfTargetNow = scrollSplitOriginal.TranslatePoint(centerOfViewport, scrollGridOriginal);

                    targetBefore = lastCenterPositionOnTarget;
                    targetNow = centerOfTargetNow;
                }
            }
            else
            {
                targetBefore = lastMousePositionOnTarget;
                targetNow = Mouse.GetPosition(scrollGridOriginal);

                // Cleared so the wheel position is used for one extent change only; later changes
                // fall back to the centre.
                lastMousePositionOnTarget = null;
            }

            if (targetBefore.HasValue)
            {
                Double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                Double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                // Converts the shift from grid units into offset units: an extent of 1600 over a
                // grid width of 800 gives 2, so a 10-unit shift moves the offset by 20.
                Double multiplicatorX = e.ExtentWidth / scrollGridOriginal.ActualWidth;
                Double multiplicatorY = e.ExtentHeight / scrollGridOriginal.ActualHeight;

                Double newOffsetX = scrollSplitOriginal.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                Double newOffsetY = scrollSplitOriginal.VerticalOffset - dYInTargetPixels * multiplicatorY;

                // Degenerate sizes can make the offsets NaN; in that case neither viewer is
                // scrolled.
                if (Double.IsNaN(newOffsetX) || Double.IsNaN(newOffsetY))
                    return;

                scrollSplitOriginal.ScrollToHorizontalOffset(newOffsetX);
                scrollSplitOriginal.ScrollToVerticalOffset(newOffsetY);

                // The preview gets the same offsets so both panes show the same region.
                scrollSplitPreview.ScrollToHorizontalOffset(newOffsetX);
                scrollSplitPreview.ScrollToVerticalOffset(newOffsetY);
            }
        }
    }

    /// <summary>
    /// Ends a pan: restores the cursor, releases whichever viewer holds the mouse capture and
    /// clears the anchor so MouseMove stops scrolling.
    /// </summary>
    private void scrollSplitOriginal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        scrollSplitOriginal.Cursor = Cursors.Arrow;
        scrollSplitPreview.Cursor = Cursors.Arrow;

        if (scrollSplitOriginal.IsMouseCaptured)
            scrollSplitOriginal.ReleaseMouseCapture();

        if (scrollSplitPreview.IsMouseCaptured)
            scrollSplitPreview.ReleaseMouseCapture();

        lastDragPoint = null;
    }

    private void scrollSplitOriginal_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Point positionInOriginal = e.GetPosition(scrollSplitOriginal);
        Point positionInPreview = e.GetPosition(scrollSplitPreview);

        // Only a press inside the viewport starts a drag, so clicks on the scrollbars keep their
        // normal behaviour.
        if (positionInOriginal.X <= scrollSplitOriginal.ViewportWidth && positionInOriginal.Y < scrollSplitOriginal.ViewportHeight)
        {
            scrollSplitOriginal.Cursor = Cursors.SizeAll;
            lastDragPoint = positionInOriginal;

            // Capturing the mouse keeps move and release events coming even when the pointer
            // leaves the viewer during the drag.
            Mouse.Capture(scrollSplitOriginal);
        }
        else if (positionInPreview.X <= scrollSplitPreview.ViewportWidth && positionInPreview.Y < scrollSplitPreview.ViewportHeight)
        {
            scrollSplitPreview.Cursor = Cursors.SizeAll;
            lastDragPoint = positionInOriginal;

            Mouse.Capture(scrollSplitPreview);
        }
    }

    private void scrollSplitOriginal_MouseMove(object sender, MouseEventArgs e)
    {
        if (lastDragPoint.HasValue)
        {
            // The panned distance is measured in scrollSplitOriginal coordinates, matching where
            // the anchor was taken.
            Point posNow = e.GetPosition(scrollSplitOriginal);

            Double dX = posNow.X - lastDragPoint.Value.X;
            Double dY = posNow.Y - lastDragPoint.Value.Y;

            // Moving the anchor makes each move event apply only the distance since the previous
            // one.
            lastDragPoint = posNow;

            // Content follows the pointer: dragging right by 10 lowers the horizontal offset by
            // 10.
            scrollSplitOriginal.ScrollToHorizontalOffset(scrollSplitOriginal.HorizontalOffset - dX);
            scrollSplitOriginal.ScrollToVerticalOffset(scrollSplitOriginal.VerticalOffset - dY);

            scrollSplitPreview.ScrollToHorizontalOffset(scrollSplitOriginal.HorizontalOffset - dX);
            scrollSplitPreview.ScrollToVerticalOffset(scrollSplitOriginal.VerticalOffset - dY);
        }
    }

    /// <summary>
    /// The preview pane forwards its mouse and scroll events to the original pane's handlers so
    /// both panes zoom and pan through the same logic.
    /// </summary>
    private void scrollSplitPreview_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        scrollSplitOriginal_PreviewMouseWheel(sender, e);
    }

    private void scrollSplitPreview_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        scrollSplitOriginal_ScrollChanged(sender, e);
    }

    private void scrollSplitPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        scrollSplitOriginal_MouseLeftButtonUp(sender, e);
    }

    private void scrollSplitPreview_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        scrollSplitOriginal_PreviewMouseLeftButtonDown(sender, e);
    }

    private void scrollSplitPreview_MouseMove(object sender, MouseEventArgs e)
    {
        scrollSplitOriginal_MouseMove(sender, e);
    }

    private void sliderScroll_KeyDown(object sender, KeyEventArgs e)
    {
        // Up and Down step the zoom by one fit-zoom unit, matching the mouse-wheel step.
        if (e.Key == Key.Up)
            sliderScroll.Value += sliderScroll.Minimum;

        else if (e.Key == Key.Down)
            sliderScroll.Value -= sliderScroll.Minimum;
    }

    private void percentScrollValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Any typed text containing characters other than digits, dot or comma is blocked, so only
        // the number itself can be edited.
        Regex regex = new Regex("[^0-9.,]+");
        e.Handled = regex.IsMatch(e.Text);
    }

    private void percentScrollValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // On focus loss the text is rebuilt from the slider, discarding an edit not confirmed with
        // Return; skipped while no fit has been computed (minimum 0).
        if (sliderScroll.Minimum > 0)
        {
            double value = sliderScroll.Value;

            percentScrollValue.Text = ((value * 100)).ToString("0.#", Ralbevel.Localization.TranslationManager.Instance.CurrentLanguage.NumberFormat)
                                    + " %";
        }
    }
}
/*==============================================================================
 * EndClass ConvertPhotoView
 * ============================================================================*/
}
/*==============================================================================
 * EndNamespace TorsaVan.View
 * ============================================================================*/
