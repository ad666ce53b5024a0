using System;
using System.Runtime.InteropServices;
using VAnalytics.Types;

namespace VAnalytics.CYVIVIA.Flow.CyviviaDll
{
    // Records the native engine hands out per frame. Counts are size_t, so they are IntPtr here;
    // arrays are native pointers walked by MetadataConverter with the marshalled record size as
    // stride. Coordinates are frame pixels.

    /// <summary>
    /// Engine vehicle classes; MetadataConverter maps them onto VAVehicleType.
    /// </summary>
    public enum VaVehicleType : int
    {
        VehTypeTricycle = 0,
        VehTypeBigtruck = 1,
        VehTypeBus = 2,
        VehTypeSmalltruck = 3,
        VehTypeTrailer = 4,
        VehTypeVan = 5
    }

    /// <summary>
    /// Identity of an object or rule: the 16 bytes of its Guid and the engine's running number.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_id
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] guid;
        public int value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_point
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// A point with the stream time, in seconds, at which the object was there.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_position
    {
        public cyvivia_point point;
        public double time;
    }

    /// <summary>
    /// positions points to positions_count cyvivia_position records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_trajectory
    {
        public IntPtr positions;
        public IntPtr positions_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_object
    {
        public cyvivia_id id;
        public VAColorTypes color_type;
        public VAOrigins origin;
        public VaVehicleType vehicle_type;
        public VASizeTypes size_type;
        public int face_age;
        public double face_gender_prob1;
        public double face_gender_prob2;
        public cyvivia_position position;
        public cyvivia_rect rect;
        public cyvivia_position start_position;
        public cyvivia_trajectory trajectory;
    }

    /// <summary>
    /// points holds points_count cyvivia_point records; lifetime_histogram holds
    /// lifetime_histogram_size 4-byte ints, one per lifetime_histogram_step.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct cyvivia_rule
    {
        public const int CounterHistogramSize = 24;

        public cyvivia_id id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string name;
        public VARule.RuleTypes type;
        public int counter;
        public int incoming_count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = CounterHistogramSize)]
        public double[] counter_histogram;
        public double lifetime_histogram_step;
        public IntPtr lifetime_histogram;
        public IntPtr lifetime_histogram_size;
        public IntPtr points;
        public IntPtr points_count;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct cyvivia_event
    {
        public VAEventTypes type;
        public double reliability;
        public cyvivia_id object_id;
        public cyvivia_id rule_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string description;
        public double timestamp;
    }

    /// <summary>
    /// One frame's result: the objects tracked, the rules with their counters and histograms,
    /// and the events raised. The arrays stay owned by the engine until its next call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct cyvivia_metadata
    {
        public IntPtr objects;
        public IntPtr objects_count;
        public IntPtr rules;
        public IntPtr rules_count;
        public IntPtr events;
        public IntPtr events_count;
    }

    /// <summary>
    /// The engine's exported C functions. Each takes the handle cyvivia_create returned.
    /// </summary>
    internal static class NativeMethods
    {
        public const string DllName = "CyviviaLib";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr cyvivia_create();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cyvivia_destroy(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cyvivia_get_version(IntPtr handle, out int library, out int common);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int cyvivia_get_ai_supported(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int cyvivia_get_ai_enabled(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr cyvivia_get_config(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int cyvivia_set_config(IntPtr handle, string xml);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr cyvivia_get_model(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int cyvivia_set_model(IntPtr handle, string xml);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int cyvivia_next_frame(IntPtr handle, IntPtr frame, double timestamp, out cyvivia_metadata metadata);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cyvivia_set_heatmap(IntPtr handle, IntPtr cells, int width, int height);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int cyvivia_get_histograms(IntPtr handle, out cyvivia_metadata metadata);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cyvivia_reset_statistic(IntPtr handle);
    }
}
