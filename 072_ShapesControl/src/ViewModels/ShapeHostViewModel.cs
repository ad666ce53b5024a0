/*
 * Drives five shape layers from a stream of shape descriptions. Run first calls Init, which
 * replaces every layer property with a fresh, empty, hidden layer. It then maps each
 * ShapesDescription to Update, which hands each array to its matching layer; the layers are null
 * until Run is called, so Update depends on that order. Each layer diffs its shape list against
 * the new array and becomes visible when that array is non-empty. Enabled points are kept apart
 * and set as a list through SetEnabledPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Windows;
using Ixnotro.Common.Models;
using Loggers;
using ShapesControl.Results;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;


namespace ShapesControl.ViewModels
{
	/// <summary>
	/// Pairs a set of points with an enabled flag, both fixed at construction.
	/// </summary>
	public class EnabledPoints
	{
		public EnabledPoints(bool enabled, Point[] points)
		{
			Enabled = enabled;
			Points  = points;
		}

		public bool   Enabled { get; }
		public Point[] Points  { get; }
	}

	public class LayerViewModel : DependencyObject
	{
		public static readonly DependencyProperty VisibleProperty = PropDpEx.Register("Visible");

		public bool Visible
		{
			get { return (bool) GetValue(VisibleProperty); }
			protected set { SetValue(VisibleProperty, value); }
		}

		public LayerViewModel(ShapeViewModel[] shapes)
		{
			Shapes = new ObservableRangeCollection<ShapeViewModel>(shapes);
		}

		/// <summary>
		/// A null array clears the layer but leaves Visible as it was. Otherwise the current shapes
		/// are diffed against the new array with each shape as its own key. The reported removals
		/// are taken out before the additions are appended, and Visible becomes true only for a
		/// non-empty array.
		/// </summary>
		internal void Update(ShapeViewModel[] shapes)
		{
			if(shapes == null)
				Shapes.Clear();
			else
			{
				var updRes = EnumerableEx.UpdateJoinByRef(Shapes.ToArray(), shapes
				                                          , l => l
				                                          , r => r);
				Shapes.RemoveCollection(updRes.ToRemove.ToList());
				Shapes.AddCollection(updRes.ToAdd   .ToList());
				SetValue(VisibleProperty, shapes.Length > 0);
			}
		}

		public ObservableRangeCollection<ShapeViewModel> Shapes { get; }
	}

	public class ShapeHostViewModel : DependencyObject
	{
		public ShapeHostViewModel()
		{
		}

		public static readonly DependencyProperty EnabledPointsProperty   = PropDpEx.Register("EnabledPoints");
		public static readonly DependencyProperty RoiLayerProperty        = PropDpEx.Register("RoiLayer");
		public static readonly DependencyProperty MarkerLayerProperty     = PropDpEx.Register("MarkerLayer");
		public static readonly DependencyProperty ZoneLayerProperty       = PropDpEx.Register("ZonesLayer");
		public static readonly DependencyProperty TripWiresProperty       = PropDpEx.Register("TripWiresLayer");
		public static readonly DependencyProperty SpeedWiresLayerProperty = PropDpEx.Register("SpeedWiresLayer");

		private void Match(Unit Cancel, AnalyticsModel done)
		{
		}


		public List<EnabledPoints> EnabledPoints
		{
			get { return (List<EnabledPoints>) GetValue(EnabledPointsProperty); }
			set { SetValue(EnabledPointsProperty, value); }
		}

		public LayerViewModel RoiLayer
		{
			get { return (LayerViewModel) GetValue(RoiLayerProperty); }
			set { SetValue(RoiLayerProperty, value); }
		}

		public LayerViewModel MarkerLayer
		{
			get { return (LayerViewModel) GetValue(MarkerLayerProperty); }
			set { SetValue(MarkerLayerProperty, value); }
		}

		public LayerViewModel ZonesLayer
		{
			get { return (LayerViewModel) GetValue(ZoneLayerProperty); }
			set { SetValue(ZoneLayerProperty, value); }
		}

		public LayerViewModel TripWiresLayer
		{
			get { return (LayerViewModel) GetValue(TripWiresProperty); }
			set { SetValue(TripWiresProperty, value); }
		}

		public LayerViewModel SpeedWiresLayer
		{
			get { return (LayerViewModel) GetValue(SpeedWiresLayerProperty); }
			set { SetValue(SpeedWiresLayerProperty, value); }
		}

		/// <summary>
		/// Each description produces Result.SkipReturn, so the returned stream signals only through
		/// Result.Merge; the second delegate passes its argument to LoggerEx.Log. Calling Run again
		/// replaces every layer with a new empty one.
		/// </summary>
		public IObservable<Results.ShapeHostViewModel.Result> Run(IObservable<ShapesDescription> obsShapes)
		{
			Init();

			IObservable<Results.ShapeHostViewModel.Result> a = obsShapes
				.Select(i =>
		           {
			           Update(i);
			           return Results.ShapeHostViewModel.Result.SkipReturn();
		           }, e => LoggerEx.Log(e));

			return Results.ShapeHostViewModel.Result.Merge(a);
		}

		private void Init()
		{
			RoiLayer       = CreateLayer(new ShapeViewModel[0]);
			MarkerLayer    = CreateLayer(new ShapeViewModel[0]);
			ZonesLayer     = CreateLayer(new ShapeViewModel[0]);
			TripWiresLayer = CreateLayer(new ShapeViewModel[0]);
			SpeedWiresLayer= CreateLayer(new ShapeViewModel[0]);
		}

		private void Update(ShapesDescription descr)
		{
			RoiLayer.      Update(descr.RoiShape       );
			MarkerLayer.   Update(descr.MarkerShape    );
			ZonesLayer.    Update(descr.ZoneShapes     );
			TripWiresLayer.Update(descr.TripwireShapes );
			SpeedWiresLayer.Update(descr.SpeedwireShapes);
		}

		/// <summary>
		/// A null array gives no layer; any other array starts hidden, whatever shapes it holds.
		/// </summary>
		private LayerViewModel CreateLayer(ShapeViewModel[] shapes)
		{
			if(shapes == null)
				return null;
			var res = new LayerViewModel(shapes);
			res.SetValue(LayerViewModel.VisibleProperty, false);
			return res;
		}

		/// <summary>
		/// ToList copies the array into a new list, so later changes to the caller's array do not
		/// show here. A null array makes ToList throw ArgumentNullException.
		/// </summary>
		public void SetEnabledPoints(EnabledPoints[] i)
		{
			EnabledPoints = i.ToList();
		}
	}

	/// <summary>
	/// Carries one array per layer; a null array makes that layer clear on the next Update.
	/// </summary>
	public class ShapesDescription
	{
		public RoiShapeViewModel[]        RoiShape        {get; }
		public MarkerShapeViewModel[]     MarkerShape     {get; }
		public TripwireShapeViewModel[]   TripwireShapes  {get; }
		public ZoneShapeViewModel[]       ZoneShapes      {get; }
		public SpeedwareShapeViewModel[]  SpeedwireShapes {get; }

		public ShapesDescription(
			  RoiShapeViewModel[]       roiShape     
			, MarkerShapeViewModel[]    markerShape  
			, TripwireShapeViewModel[]  tripwireShapes
			, ZoneShapeViewModel[]      zoneShapes  
			, SpeedwareShapeViewModel[] speedwireShapes
			)
		{
			RoiShape        = roiShape   ;
			MarkerShape     = markerShape;
			TripwireShapes  = tripwireShapes;
			ZoneShapes      = zoneShapes;
			SpeedwireShapes = speedwireShapes;
		}
	}
}
