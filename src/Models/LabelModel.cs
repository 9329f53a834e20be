/*
 * Holds the editable description of one label: physical size in inches, a rotation flag, the text
 * lines, logo path, position and size, and line spacing. Each property setter stores its value and
 * then raises PropertyChanged, so bound views refresh after every assignment. Lines is a fixed
 * ObservableCollection that raises its own collection notifications when lines are added or
 * removed. Two setters bound their input before storing it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CintaStudio.Models
{
    /// <summary>
    /// Label specification in real physical units (inches).
    /// </summary>
    public class LabelModel : INotifyPropertyChanged
    {
        // Physical label size in inches — editable by user
        private double _labelWidthIn = 3.0;
        private double _labelHeightIn = 39.0;
        /// <summary>
        /// RenderService rotates the drawing only when this flag is set and its caller also passes
        /// applyRotation.
        /// </summary>
        private bool _rotateVertical = true;
        private double _lineSpacing = 1.0;
        private double _logoSizePercent = 35;

        public double LabelWidthIn
        {
            get => _labelWidthIn;
            set { _labelWidthIn = value; OnPropertyChanged(); }
        }

        public double LabelHeightIn
        {
            get => _labelHeightIn;
            set { _labelHeightIn = value; OnPropertyChanged(); }
        }

        public bool RotateVertical
        {
            get => _rotateVertical;
            set { _rotateVertical = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts with one sample line; SettingsService clears it before adding the saved lines.
        /// </summary>
        public ObservableCollection<TextLineModel> Lines { get; } = new()
        {
            new TextLineModel { Text = "Line 1", FontFamily = "Arial", FontSize = 24 }
        };

        private string? _logoPath;
        public string? LogoPath
        {
            get => _logoPath;
            set { _logoPath = value; OnPropertyChanged(); }
        }

        private LogoPosition _logoPosition;
        public LogoPosition LogoPosition
        {
            get => _logoPosition;
            set { _logoPosition = value; OnPropertyChanged(); }
        }

        public double LineSpacing
        {
            get => _lineSpacing;
            // Floored at 0.1, so 0.05 or a negative value is stored as 0.1; RenderService
            // multiplies each row height by this value.
            set { _lineSpacing = Math.Max(0.1, value); OnPropertyChanged(); }
        }

        /// <summary>Logo height as a percentage of the smallest label dimension (5–90).</summary>
        public double LogoSizePercent
        {
            get => _logoSizePercent;
            // Out-of-range input is clamped rather than rejected, e.g. 120 is stored as 90 and 2
            // as 5.
            set { _logoSizePercent = Math.Clamp(value, 5, 90); OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
