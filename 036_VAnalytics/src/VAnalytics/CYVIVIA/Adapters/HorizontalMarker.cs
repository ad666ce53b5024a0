/*
 * Adapts a model horizontal marker to an editable view object made of a length and two ellipse
 * handles, whose coordinates mirror the model's p1 and p2. Apply pushes the editor values into the
 * model, and Back pulls the model values back into the existing ellipses. Both raise change
 * notifications for the two points before handing over to the base adapter.
 */
using VeldaNia.Common;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.VaCommon;
using VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Adapters
{
    public sealed class HorizontalMarker : Adapter<CYVIVIA.Model.HorizontalMarker>
    {
        private double _length;
        private Ellipse _point1;
        private Ellipse _point2;

        public HorizontalMarker()
        {
            _length = 1000;
            _point1 = new Ellipse {X = 10, Y = 10};
            _point2 = new Ellipse {X = 50, Y = 50};
            // The default constructor builds a fresh model, then Apply writes the starting values
            // into it: length 1000, p1 (10,10) and p2 (50,50).
            _data = new CYVIVIA.Model.HorizontalMarker();

            Apply();
        }

        public HorizontalMarker(CYVIVIA.Model.HorizontalMarker horizontalMarker)
        {
            Data = horizontalMarker;
        }

        public double Length
        {
            get => _length;
            set
            {
                // Length skips notification when the value is unchanged, while the point setters
                // notify on every assignment.
                if (_length == value) return;
                _length = value;

                OnPropertyChanged("Length");
            }
        }

        public Ellipse Point1
        {
            get => _point1;
            set
            {
                _point1 = value;

                OnPropertyChanged("Point1");
            }
        }

        public Ellipse Point2
        {
            get => _point2;
            set
            {
                _point2 = value;

                OnPropertyChanged("Point2");
            }
        }

        public override void Apply()
        {
            _data.length = Length;
            // The cast truncates toward zero, so an ellipse at X = 10.7 is stored as 10.
            _data.p1 = new Point((int) Point1.X, (int) Point1.Y);
            _data.p2 = new Point((int) Point2.X, (int) Point2.Y);

            OnPropertyChanged("Point1");
            OnPropertyChanged("Point2");
            base.Apply();
        }

        public override void Back()
        {
            Length = _data.length;
            // Back changes the existing ellipse objects in place instead of assigning new ones, so
            // the Point1 and Point2 setters never run; that is why the notifications below are
            // raised by hand.
            Point1.X = _data.p1.X;
            Point1.Y = _data.p1.Y;

            Point2.X = _data.p2.X;
            Point2.Y = _data.p2.Y;

            OnPropertyChanged("Point1");
            OnPropertyChanged("Point2");
            base.Back();
        }
    }
}
