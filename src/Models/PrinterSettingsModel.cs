using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CintaStudio.Models
{
    /// <summary>
    /// Tracks the printer's actual resolution.
    /// PaperWidthWpf/PaperHeightWpf are kept for backward compatibility
    /// but are no longer the primary measurement reference.
    /// </summary>
    public class PrinterSettingsModel : INotifyPropertyChanged
    {
        private string _printerName = string.Empty;
        /// <summary>
        /// 48 x 288 DIPs is 0.5 x 3 inches at 96 per inch.
        /// </summary>
        private double _paperWidthWpf  = 48;
        private double _paperHeightWpf = 288;
        /// <summary>
        /// 203 is the default and the first of the common options. Any int is accepted, with no
        /// validation.
        /// </summary>
        private int    _printerDpi     = 203;

        /// <summary>
        /// These are suggestions only; PrinterDpi is not limited to them.
        /// </summary>
        public static IReadOnlyList<int> CommonDpiOptions { get; } = new[] { 203, 300 };

        public string PrinterName
        {
            get => _printerName;
            set { _printerName = value; OnPropertyChanged(); }
        }

        public double PaperWidthWpf
        {
            get => _paperWidthWpf;
            set { _paperWidthWpf = value; OnPropertyChanged(); }
        }

        public double PaperHeightWpf
        {
            get => _paperHeightWpf;
            set { _paperHeightWpf = value; OnPropertyChanged(); }
        }

        public int PrinterDpi
        {
            get => _printerDpi;
            set { _printerDpi = value; OnPropertyChanged(); }
        }

        /// <summary>Converts inches to WPF DIPs (1 DIP = 1/96 inch).</summary>
        public static double InToWpf(double inches) => inches * 96.0;

        /// <summary>Converts a WPF DIP measurement to inches.</summary>
        public static double WpfToIn(double wpf) => wpf / 96.0;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
