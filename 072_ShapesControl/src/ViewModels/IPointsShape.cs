/*
 * Declares the Directions flags and the contract for shapes that expose points.
 */
using System;
using System.Windows;
using UtilsWpf;

namespace ShapesControl.ViewModels
{
    /// <summary>
    /// Both is 3 (FromLeft 1 | FromRight 2); A_B shares value 1 with FromLeft.
    /// </summary>
    public enum Directions { None = 0, FromLeft = 1, FromRight = 1 << 1, Both = FromLeft | FromRight, A_B = FromLeft }
    public interface IPointsShape
    {
        FastObservableCollection<PointViewModel> Points { get; }
        IObservable<PointViewModel[]> ObservePointsChanhed { get; }
        IObservable<bool> ObserveSelected { get; }
    }
}
