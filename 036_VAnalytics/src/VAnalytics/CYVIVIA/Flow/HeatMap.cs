/*
 * Keeps a width-by-height grid of doubles pinned in memory so its address stays fixed while native
 * code writes into it; the finalizer releases the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace VAnalytics.CYVIVIA.Flow
{
    public class HeatMap
    {
		private double[] _cells = null;
		private GCHandle _handle;
		private int _width;
		private int _height;

		public double[] Cells => _cells;
		public int Width => _width;
		public int Height => _height;
		public int Size => _height * _width;

		public HeatMap(int width, int height)
		{
			_width = width;
			_height = height;
			_cells = new double[width * height];
			_handle = GCHandle.Alloc(_cells, GCHandleType.Pinned);
			Clear();
		}

		~HeatMap()
		{
			_handle.Free();
		}

		public void Clear()
		{
			for (int i = 0; i < _cells.Length; ++i)
			{
				_cells[i] = 0;
			}
		}

		public double Max()
		{
			// Starts at zero, so an empty or all-negative grid reports 0.
			double res = 0;
			for(int i = 0; i < _cells.Length; ++i)
			{
				res = Math.Max(res, _cells[i]);
			}
			return res;
		}
	}
}
