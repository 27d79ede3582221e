/*
 * Stores a window's title and size limits as bindable properties for the dialog and child window
 * settings. Each setter raises PropertyChanged only when the value differs. The three constructors
 * choose different defaults for the size limits.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace Evdetec.ED.Main.ViewModels.Dialog
{
    public abstract class WindowSetting : ViewModelBase
    {
        private string _displayName;
        private double _height;
        private double _maxHeight;
        private double _maxWidth;
        private double _minHeight;
        private double _minWidth;
        private double _width;

        /// <summary>
        /// Only the title and the upper limits are set. MinWidth, MinHeight, Width and Height keep
        /// their default of 0, and both maxima become double.MaxValue.
        /// </summary>
        protected WindowSetting(string displayName)
        {
            _displayName = displayName;
            MaxWidth = double.MaxValue;
            MaxHeight = double.MaxValue;
        }

        /// <summary>
        /// Width and Height are set to NaN, which WPF treats as automatic sizing. The window then
        /// sizes between minSize and an unbounded maximum.
        /// </summary>
        protected WindowSetting(string displayName, Size minSize)
        {
            _displayName = displayName;
            MinWidth = minSize.Width;
            MinHeight = minSize.Height;
            Height = double.NaN;
            Width = double.NaN;
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;
        }

        /// <summary>
        /// For example, passing 350x160 and 800x600 sets MinWidth 350, MinHeight 160, MaxWidth 800
        /// and MaxHeight 600, with automatic Width and Height.
        /// </summary>
        protected WindowSetting(string displayName, Size minSize, Size maxSize)
        {
            _displayName = displayName;
            MinWidth = minSize.Width;
            MinHeight = minSize.Height;
            Height = double.NaN;
            Width = double.NaN;
            MaxWidth = maxSize.Width;
            MaxHeight = maxSize.Height;
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName == value)
                    return;

                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                // The == test is false for NaN, so assigning NaN to Height or Width raises
                // PropertyChanged every time, even when the property already holds NaN.
                if (_height == value)
                    return;

                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        public double MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                if (_maxHeight == value)
                    return;

                _maxHeight = value;
                RaisePropertyChanged("MaxHeight");
            }
        }

        public double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                if (_maxWidth == value)
                    return;

                _maxWidth = value;
                RaisePropertyChanged("MaxWidth");
            }
        }

        public double MinHeight
        {
            get { return _minHeight; }
            set
            {
                if (_minHeight == value)
                    return;

                _minHeight = value;
                RaisePropertyChanged("MinHeight");
            }
        }

        public double MinWidth
        {
            get { return _minWidth; }
            set
            {
                if (_minWidth == value)
                    return;

                _minWidth = value;
                RaisePropertyChanged("MinWidth");
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                if (_width == value)
                    return;

                _width = value;
                RaisePropertyChanged("Width");
            }
        }
    }
}
