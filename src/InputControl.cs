/*
 * Keeps a table of allowed character ranges built from the downloaded InputCharRangeData storage,
 * and uses it to remove disallowed characters from text. Open copies every storage entry into Map,
 * keyed by its code. Close drops the table. Filtering keeps only the characters that IsVaild finds
 * inside some range.
 */
using UnityEngine;

using System ;
using System.Text ;
using System.Collections.Generic ;

using Quaretra.Network.Storage ;
using Quaretra.Network.Model.Asset ;

namespace Quaretra
{
    public static class InputControl
    {
        #region Property
        public static bool IsOpened { get; private set; }
        public static Dictionary<short, Data> Map { get; private set; }
        #endregion //Property

        #region Function

        #region Open/Close
        public static void Open()
        {
            //닫는다
            Close();

            //활성화
            IsOpened = true;
            
            //생성
            Map = new Dictionary<short, Data>( Storage<short, InputCharRangeData>.Count );

            //초기화
            if( true == Storage<short, InputCharRangeData>.IsOpened )
            {
                LinkedListNode<KeyValuePair<short, InputCharRangeData>> node = Storage<short, InputCharRangeData>.First ;
                while( null != node )
                {
                    KeyValuePair<short, InputCharRangeData> nodeKeyValue = node.Value ;
                    // The next node is taken before the Add. Dictionary.Add throws on a repeated
                    // key, which would stop the copy partway.
                    node = node.Next ;

                    Data data = new Data( nodeKeyValue.Value );
                    Map.Add( nodeKeyValue.Key, data );
                }
            }
        }

        public static void Close()
        {
            if( true == IsOpened )
            {
                IsOpened = false;
                Map = null ;
            }
        }
        #endregion //Open/Close

        public static string Filtering( string text )
        {
            // Null and empty input are returned as they are.
            if( string.IsNullOrEmpty( text ) )
                return text ;

            StringBuilder newText = new StringBuilder();
            // Works on UTF-16 code units, so each half of a surrogate pair is checked on its own.
            for( int i = 0 ; i < text.Length ; ++i )
            {
                bool isVaild = IsVaild( text[i] ) ;
                if( isVaild )
                {
                    newText.Append( text[i] );
                }
            }

            return newText.ToString() ;
        }

        /// <summary>
        /// Returns true when Map is null (before Open or after Close), so every character passes.
        /// Otherwise it scans every range and accepts a value inside any of them, bounds included.
        /// Example: with one range from 65 to 90, 'A' (65) and 'Z' (90) pass, and 'a' (97) fails.
        /// </summary>
        public static bool IsVaild( int charNum )
        {
            if( null == Map ) // 다운을 못받았는데 왜.
                return true ;

			Dictionary<short, Data>.Enumerator enumerator = Map.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				try
				{
					Data data = enumerator.Current.Value;
                    if( data.Min <= charNum && charNum <= data.Max )
                    {
                        return true;
                    }
				}
				catch( Exception exception )
				{
					Debug.LogWarning( exception );
				}
			}
            
            return false ;
        }
        #endregion //Function

        #region Class: Data
        public class Data
        {
            private InputCharRangeData model ;

            public Data( InputCharRangeData model )
            {
                this.model = model ;
                // min and max are hexadecimal text, so "0041" becomes 65 and "005A" becomes 90.
                // Text that is not valid hex throws FormatException here, during Open.
                this.Min   = Convert.ToInt32( this.model.min, 16 ) ;
                this.Max   = Convert.ToInt32( this.model.max, 16 ) ;
            }
            
            public short Code { get { return model.code; } }
            public int Min { get; private set; }
            public int Max { get; private set; }
        }
        #endregion //Class: Data
    }
}
