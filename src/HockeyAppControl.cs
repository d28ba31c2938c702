/*
 * Connects the HockeyApp Android and iOS bridges to the game. Open gives each bridge that exists a
 * builder for the developer comment attached to reports, plus two filter handlers; Close removes
 * them. GetDeveloperComment gathers version, device, scene, user, play time and download-cache
 * state into a reused builder. Verify checks a message against a fixed, ordered list of keyword
 * rules. It returns false once a matching rule's send count is spent and true otherwise. The
 * counts live in a static list and are never restored, so they apply to the whole process.
 */
using UnityEngine;

using System ;
using System.Text ;
using System.Collections.Generic ;

using Ext.Unity3D.Cdn ;

namespace Quaretra
{
public static class HockeyAppControl
{
    #region Property
    /// <summary>
    /// True between Open and Close; Close clears the handlers only when it is set.
    /// </summary>
    public static bool IsOpened { get; private set; }
    #endregion //Property

    #region Function

    #region Open/Close
    public static void Open()
    {
        //닫는다
        Close();
        
        //활성화
        IsOpened = true;

        //안드로이드
        HockeyAppAndroid halan = HockeyAppAndroid.Ptr;
        // Ptr can be null when that platform's bridge is not present, so each bridge is set up
        // only when it exists.
        if( null != halan )
        {
            halan.DeveloperCommendHandler = GetDeveloperComment ;
            // Log messages are filtered by their text alone; the stack trace and type are not
            // checked.
            halan.VerifyLogHandler = (logString, stackTrace, type) => { return Verify( logString ); };
            // Exceptions are filtered by their Source string, not by their message.
            halan.VerifyExceptHandler = (exception) => { return Verify( exception.Source ); };
        }

        //iOS
        HockeyAppIOS haios = HockeyAppIOS.Ptr;
        if( null != haios )
        {
            haios.DeveloperCommendHandler = GetDeveloperComment ;
            haios.VerifyLogHandler = (logString, stackTrace, type) => { return Verify( logString ); };
            haios.VerifyExceptHandler = (exception) => { return Verify( exception.Source ); };
        }
    }

    public static void Close()
    {
        if( true == IsOpened )
        {
            IsOpened = false ;
            
            //iOS
            HockeyAppIOS haios = HockeyAppIOS.Ptr;
            if( null != haios )
            {
                // Setting every handler back to null detaches this class from the bridge.
                haios.DeveloperCommendHandler = null ;
                haios.VerifyLogHandler = null ;
                haios.VerifyExceptHandler = null ;
            }
            
            //안드로이드
            HockeyAppAndroid halan = HockeyAppAndroid.Ptr;
            if( null != halan )
            {
                halan.DeveloperCommendHandler = null ;
                halan.VerifyLogHandler = null ;
                halan.VerifyExceptHandler = null ;
            }
        }
    }
    #endregion //Open/Close
    
    static StringBuilder developerCommentBuilder = new StringBuilder( 1024 );

    /// <summary>
    /// Clears and refills one static builder on each call and returns a copy of its text. Each
    /// section has its own try, so a failing source drops only its own line. Unlike the
    /// DebugControl entry, play time here is Time.time, the seconds since the game started, and
    /// there is no asset line.
    /// </summary>
    private static string GetDeveloperComment()
    {
        //sb.Length = 0
        developerCommentBuilder.Length = 0;

        //TIME
        try{ developerCommentBuilder.Append("\r\n* date(utc):").Append( DateTime.UtcNow ); }
        catch( Exception ){}

        //TERMINAL
        try{
            developerCommentBuilder.Append("\r\n* version:").Append( VersionControl.VersionStringDevelopment )
                                   .Append(", os:").Append( Application.platform )
                                   .Append(", device:").Append( SystemInfo.deviceModel )
                                   .Append(", type:").Append( SystemInfo.deviceType )
                                   .Append(", name:").Append( SystemInfo.deviceName );
        }
        catch( Exception ){}
        
        //SCENE
        try{ developerCommentBuilder.Append("\r\n* scene:").Append( SceneControl.SceneId ); }
        catch( Exception ){}
        
        //USER
        try
        {
            // An unset or empty "User_Id" value is written as "null".
            string user = PlayerPrefs.GetString("User_Id", string.Empty);
            try{ developerCommentBuilder.Append("\r\n* user:").Append( string.IsNullOrEmpty(user) ? "null" : user ); }
            catch( Exception ){}
        }
        catch( Exception ){}

        //PLAYTIME
        try{ developerCommentBuilder.Append("\r\n* playtime:").Append( Time.time ).Append(" sec"); }
        catch( Exception ){}
        
        //ERROR
        try{ developerCommentBuilder.Append("\r\n* restart:").Append( Restart.Generation ); }
        catch( Exception ){}

        //WWWFILE
        try
        {
            if( null != WWWFile.RamCacheMap )
            {
                try {
                    // The weight is divided by 1024 twice for MB, so 1048576 prints as 1. A null
                    // map writes zeros in the same layout.
                    developerCommentBuilder.Append("\r\n* wwwfile.ramcache size:").Append( (float)WWWFile.RamCacheMap.WeightCurrent / 1024f / 1024f )
                                           .Append(" MB, count:").Append( WWWFile.RamCacheMap.Count )
                                           .Append(", commited:").Append( WWWFile.RamCacheMap.CommitCount );
                }
                catch( Exception ){}
            }
            else
            {
                try{ developerCommentBuilder.Append("\r\n* wwwfile.ramcache size:0 MB, count:0, commited:0"); }
                catch( Exception ){}
            }
        }   catch( Exception ){}
        
        //WORKER
        try
        {
            // Writes each worker's state and queued count. A null slot writes "null", a null list
            // writes 0, and each worker's own try keeps one failure from ending the loop.
            if( null != WWWFile.LoadList )
            {
                for( int i=0 ; i<WWWFile.LoadList.Length ; ++i )
                {
                    try
                    {
                        developerCommentBuilder.Append("\r\n* wwwfile.worker[").Append( i ).Append("]:");
                        if( null != WWWFile.LoadList[i] )
                        {
                            WWWFile.LoadWorker worker = WWWFile.LoadList[i] ;
                            developerCommentBuilder.Append( worker.state ).Append(", count:");
                            if( null != worker.list )
                            {
	                            developerCommentBuilder.Append( worker.list.Count );
                            }
                            else
                            {
	                            developerCommentBuilder.Append( '0' );
                            }
                        }
                        else
                        {
                            developerCommentBuilder.Append( "null" );
                        }
                    }
                    catch( Exception ){}
                }
            }
            if( null != WWWFile.SoloList )
            {
                try{ developerCommentBuilder.Append("\r\n* wwwfile.worker(solo):").Append( WWWFile.SoloList.Count ); }
                catch( Exception ){}
            }
        }   catch( Exception ){}
        
        //END
        try{ developerCommentBuilder.Append("\r\n"); }
        catch( Exception ){}

        return developerCommentBuilder.ToString();
    }

    /// <summary>
    /// One filter rule. A message matches when it contains every keyword, and SendCount is how many
    /// more matching messages may still pass.
    /// </summary>
    class FilterData
    {
        public int SendCount ;
        public string[] Keywords ;
    }
    
    /// <summary>
    /// Rules are tried in order and the first match decides. Rules starting at 0 block every
    /// matching message; the three rules starting at 1 let exactly one through. A message with
    /// "-10603" and "MINA" is blocked by the first rule. A message with "-10602" and "MINA" passes
    /// once through the second rule.
    /// </summary>
    static List<FilterData> filters = new List<FilterData>
    {
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "-10603", "MINA", } },
		new FilterData{ SendCount=1
						, Keywords=new string[]{ "-10602", "MINA", } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "The network connection was lost" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "The Internet connection appears to be offline" } },
		new FilterData{ SendCount=1
						, Keywords=new string[]{ "WWWFILE_ERROR:", "A server with the specified hostname could not be found" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "The request timed out" } },
		new FilterData{ SendCount=1
						, Keywords=new string[]{ "WWWFILE_ERROR:", "404: not found" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "500: internal server error" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "502: bad gateway" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "503: service unavailable" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_ERROR:", "java.net.UnknownHostException" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "WWWFILE_EXCEPT:", "Bad network state! isInvalid:" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "CLIENT:DECRIPT_ERROR" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "CLIENT:HTTP_EXCEPT" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "CLIENT:TIMEOUT" } },

		new FilterData{ SendCount=0
						, Keywords=new string[]{ "HTTP ERROR", "java.io.FileNotFoundException" } },
		new FilterData{ SendCount=0
						, Keywords=new string[]{ "HTTP ERROR", "ECONNREFUSED" } },
    };

    /// <summary>
    /// Trace: "WWWFILE_ERROR: 404: not found" fails the earlier rules and matches the seventh. The
    /// first time, SendCount drops from 1 to 0 and true is returned; the second time, the count of
    /// 0 makes it return false. A string that matches no rule always returns true.
    /// </summary>
    static bool Verify( string str )
    {
        for( int i = 0, listCount = filters.Count ; i < listCount ; ++i )
        {
            FilterData data = filters[i];
            if( null == data ) continue ;

            String[] keywords = data.Keywords;
            if( null == keywords && 0 >= keywords.Length ) continue ;
            
            bool isMatched = true ;
            for( int n = 0, keywordCount = keywords.Length; n < keywordCount ; ++n )
            {
                String keyword = keywords[n];
                // Contains does an ordinal, case-sensitive match, so "404: Not Found" would not
                // match the "404: not found" keyword.
                if( false == str.Contains( keyword ) )
                {
                    isMatched = false ;
                    break;
                }
            }
                        
            if( true == isMatched )
            {
                // A matched rule with no sends left blocks the message.
                if( 0 >= data.SendCount ) return false;
                data.SendCount--;
                
                // After a permitted match the loop stops, so later rules never see that message
                // and their counts stay unchanged.
                break;
            }
        }
        
        return true;
    }

    #endregion //Function
}

}
