/*
 * Looks up named values in an array of "name" or "name=value" strings. The untyped lookup returns
 * the raw text or throws, and the typed overloads wrap it, converting the text and falling back to
 * the caller's default on any failure.
 */
using System;

namespace VeldaNia.Common
{
    public class ArgumentsParsing
    {
        /// <summary>
        /// Scans args in order and returns the first match: "name" alone gives "1", "name=value"
        /// gives the value. Text with two or more '=' splits into three or more parts and is
        /// skipped, so "a=b=c" never matches "a".
        /// </summary>
        public static string GetArgument( string[] args, string name )
        {
            char[] delimiter = new char[1];
            delimiter[0] = '=';
            foreach( string str1 in args )
            {
                string[] strArray1 =
                    str1.Split( delimiter );
                if( ( strArray1.Length != 0 ) &&
                    ( strArray1[0].CompareTo( name ) == 0 ) )
                {
                    if( strArray1.Length == 1 )
                    {
                        return "1";
                    }
                    if( strArray1.Length == 2 )
                    {
                        return strArray1[1];
                    }
                }
            }

            // Reached when no argument matches; each overload below catches this and returns its
            // default.
            throw new Exception( string.Format( "Parameter {0} is not found!", name ) );
        }

        public static double GetArgument( string[] args, string name, double defaultValue )
        {
            if( args == null || args.Length == 0 )
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToDouble( GetArgument( args, name ) );
            }
            catch( Exception )
            {
                return defaultValue;
            }
        }

        public static int GetArgument( string[] args, string name, int defaultValue )
        {
            if( args == null || args.Length == 0 )
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToInt32( GetArgument( args, name ) );
            }
            catch( Exception )
            {
                return defaultValue;
            }
        }

        public static bool GetArgument( string[] args, string name, bool defaultValue )
        {
            if( args == null || args.Length == 0 )
            {
                return defaultValue;
            }
            try
            {
                // The flag must be an integer: "name" alone or "name=2" gives true, "name=0" gives
                // false, and "name=true" fails conversion and yields the default.
                return ( Convert.ToInt32( GetArgument( args, name ) ) != 0 );
            }
            catch( Exception )
            {
                return defaultValue;
            }
        }

        public static string GetArgument( string[] args, string name, string defaultValue )
        {
            if( args == null || args.Length == 0 )
            {
                return defaultValue;
            }
            try
            {
                return GetArgument( args, name );
            }
            catch( Exception )
            {
                return defaultValue;
            }
        }   
    }
}
