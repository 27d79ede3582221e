/*
 * Extends the stock WPF date picker so that its inner text box shows the Placeholder string as a
 * hint and drops unwanted keystrokes. Rendering finds the inner text box through reflection, hooks
 * its focus-loss and key-down events, and pushes the placeholder in. Later placeholder changes and
 * focus loss push it again while the box is empty.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Evdetec.CustomControls.ExtendedDataPicker
{
    public class IxnorelDatePicker : DatePicker
    {

        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register("Placeholder", typeof(string), typeof(IxnorelDatePicker), new UIPropertyMetadata(null, PlaceholderPropertyChanged));
        public string Placeholder { 
            get { return (string)GetValue(PlaceholderProperty); } 
            set { SetValue(PlaceholderProperty, value); } 
        }

        private DatePickerTextBox _dateTextBox;
        private FieldInfo _textboxFieldInfo;

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Reads the base class's non-public text box field on every render. If the field is
            // missing, nothing is hooked and no hint ever appears.
            _textboxFieldInfo = typeof(DatePicker).GetField("_textBox", BindingFlags.NonPublic | BindingFlags.Instance);

            if (_textboxFieldInfo != null)
            {
                _dateTextBox = (DatePickerTextBox)_textboxFieldInfo.GetValue(this);
                // Removing the handlers before adding them keeps exactly one subscription, even
                // though rendering repeats many times.
                _dateTextBox.LostFocus -= OnDateTextBoxLostFocus;
                _dateTextBox.KeyDown -= OnDateTextBoxKeyDown;
                _dateTextBox.LostFocus += OnDateTextBoxLostFocus;
                _dateTextBox.KeyDown += OnDateTextBoxKeyDown;
                UpdateWatermark();
            }
        }
        private static void PlaceholderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            IxnorelDatePicker datePicker = source as IxnorelDatePicker;
            datePicker.OnPlaceholderPropertyChanged();
        }
        private void OnDateTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            bool regularKeys = (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);            //FILTERS: digits 0-9 OR numpad digits 0-9
            bool splitKeys = e.Key == Key.OemComma || e.Key == Key.Divide || e.Key == Key.Decimal || e.Key == Key.Oem2 || e.Key == Key.OemPeriod;
            bool allowedKeys = e.Key == Key.Tab || e.Key == Key.Return || e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right;

            // Marking the key handled stops the text box from receiving it, so any key outside
            // these three groups never reaches the field; the editing keys stay allowed.
            if (!regularKeys && !splitKeys && !allowedKeys)
            {
                //if it does not fit filters mark the key as handled
                e.Handled = true;
            }
        }
        private void OnDateTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // The hint is refreshed only when the box is empty, so typed text is left alone.
            if (_dateTextBox != null && string.IsNullOrEmpty(_dateTextBox.Text))
            {
                UpdateWatermark();
            }
        }
        private void OnPlaceholderPropertyChanged()
        {
            // Before the first render _dateTextBox is still null, so an early placeholder change
            // is skipped; the render pass applies it later.
            if (_dateTextBox != null && string.IsNullOrEmpty(_dateTextBox.Text))
            {
                UpdateWatermark();
            }
        }

        /// <summary>
        /// Writes Placeholder into the text box's non-public Watermark property. If that property
        /// cannot be found, the call does nothing.
        /// </summary>
        private void UpdateWatermark()
        {
            // Access the internal Watermark property using reflection
            PropertyInfo watermarkProperty = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.NonPublic | BindingFlags.Instance);
            if (watermarkProperty != null)
            {
                watermarkProperty.SetValue(_dateTextBox, Placeholder, null);
            }
        }
    }
}
