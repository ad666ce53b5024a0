/*
 * Point view models keep each position twice: X and Y as fractions of the drawing size, and
 * VisualX and VisualY in pixels. Each new pixel position is pushed through one-item replay
 * subjects. Shape view models hold name, selection, enabled and visible state. They also wrap the
 * select command given to them so it runs only while the shape is enabled.
 */
using System;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
	public class PointViewModel : DependencyObject
	{
		public static readonly DependencyProperty VisualXProperty = PropDpEx.Register("VisualX");
		public static readonly DependencyProperty VisualYProperty = PropDpEx.Register("VisualY");
		public static readonly DependencyProperty XProperty       = PropDpEx.Register("X");
		public static readonly DependencyProperty YProperty       = PropDpEx.Register("Y");

		public double VisualX
		{
			get { return (double) GetValue(VisualXProperty); }
			set { SetValue(VisualXProperty, value); }
		}

		public double VisualY
		{
			get { return (double) GetValue(VisualYProperty); }
			set { SetValue(VisualYProperty, value); }
		}

		public double X
		{
			get { return (double) GetValue(XProperty); }
			set { SetValue(XProperty, value); }
		}

		public double Y
		{
			get { return (double) GetValue(YProperty); }
			set { SetValue(YProperty, value); }
		}

		public IObservable<double> ObserveX
		{
			get { return _subjX; }
		}

		public IObservable<double> ObserveY
		{
			get { return _subjY; }
		}

		public IObservable<Point> ObservePoint { get; }

		private readonly ISubject<double> _subjX = new ReplaySubject<double>(1);
		private readonly ISubject<double> _subjY = new ReplaySubject<double>(1);

		private readonly Action<PointViewModel> _remove;

	    public PointViewModel(Point point, Action<PointViewModel> remove = null)
	    {
	        _remove = remove;
	        X       = point.X;
	        Y       = point.Y;

	        // CombineLatest emits only once both subjects have a value. The constructor sets X and
	        // Y without pushing, so ObservePoint stays silent until SetPosition or Update is
	        // called.
	        ObservePoint = System.Reactive.Linq.Observable.CombineLatest(ObserveX, ObserveY, (x, y) => new Point(x, y));
	    }

	    public void SetPosition(Point point, Size size)
	    {
	        // Clamps the point into the drawing area, then stores the fraction: with size 200 by
	        // 100, a point at 250, -10 becomes VisualX 200, VisualY 0, X 1 and Y 0.
	        point.X = Math.Max(0, Math.Min(size.Width, point.X));
	        point.Y = Math.Max(0, Math.Min(size.Height, point.Y));

	        VisualX = point.X;
	        VisualY = point.Y;
	        X       = VisualX / size.Width;
	        Y       = VisualY / size.Height;

	        _subjX.OnNext(VisualX);
	        _subjY.OnNext(VisualY);
	    }

	    public void Update(Size size)
	    {
	        // The reverse of SetPosition: X 0.5 with width 400 gives VisualX 200, so a resize
	        // keeps the point at the same relative place.
	        var x = size.Width  * X;
	        var y = size.Height * Y;

	        VisualX = x;
	        VisualY = y;
	        _subjX.OnNext(VisualX);
	        _subjY.OnNext(VisualY);
	    }

		public void Remove()
		{
			// Does nothing for points built without a remove callback.
			_remove?.Invoke(this);
		}
	}
	
	public abstract class ShapeViewModel : DependencyObject
    {
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register("Selected");
        public static readonly DependencyProperty EnabledProperty  = PropDpEx.Register("Enabled");
        public static readonly DependencyProperty VisibleProperty  = PropDpEx.Register("Visible");
        public static readonly DependencyProperty NameProperty     = PropDpEx.Register("Name");


        public bool Selected
        {
            get { return (bool) GetValue(SelectedProperty); }
            protected set { SetValue(SelectedProperty, value); }
        }

        public bool Enabled
        {
            get { return (bool) GetValue(EnabledProperty); }
            protected set { SetValue(EnabledProperty, value); }
        }

        public bool   Visible
        {
            get { return (bool) GetValue(VisibleProperty); }
            protected set { SetValue(VisibleProperty, value); }
        }

        public ICommand SelectCommand { get; }

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            protected set { SetValue(NameProperty, value); }
        }

        public IObservable<bool> ObserveSelected
        {
            get { return _subjSelected; }
        }
        
        private readonly ISubject<bool> _subjSelected = new ReplaySubject<bool>(1);
        
        protected ShapeViewModel(string name, ICommand selectCommand)
        {
            SetValue(NameProperty, name);

            // The wrapper forwards the parameter to the given command and can execute only while
            // Enabled is true. The given command's own CanExecute is not consulted.
            SelectCommand = new SimpleCommand<object>(p =>
                                                      {
                                                          selectCommand.Execute(p);
                                                      }, p => Enabled);
        }

        public virtual void Select(bool select)
        {
            // The replay subject hands the latest selection to subscribers that arrive after the
            // change.
            SetValue(SelectedProperty, select);
            _subjSelected.OnNext(select);
        }

        /// <summary>
        /// Only changes the property; unlike Select, it pushes nothing to an observable.
        /// </summary>
        public virtual void Enable(bool enable)
        {
            SetValue(EnabledProperty, enable);
        }

        public void SetName(string name)
        {
            SetValue(NameProperty, name);
        }
	}
}
