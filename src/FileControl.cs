using System;
using System.IO ;
using System.Text ;
using System.Collections ;

using Newtonsoft.Json ;

namespace Quaretra
{

/// <summary>
/// File helpers that always use UTF-8, plus coroutine tasks that save and load JSON across frames.
/// </summary>
public static class FileControl
{
	public static void WriteAllText( String path, String text )
	{
		String dirName = Path.GetDirectoryName( path );
		// Creates the missing parent folder first, since WriteAllText does not create it.
		if( false == Directory.Exists( dirName ) ) Directory.CreateDirectory( dirName );
		File.WriteAllText( path, text, Encoding.UTF8 );
	}
	
	public static String ReadAllText( String path )
	{
		return File.ReadAllText( path, Encoding.UTF8 );
	}

	public static Boolean Exists( String path )
	{
		return File.Exists( path );
	}
	
	/// <summary>
	/// Serializes on one frame and writes on the next. It checks for cancel after each yield, and a
	/// cancel skips the callback.
	/// </summary>
	public static IEnumerator OnSaveTask( Ext.Async.CancellableSignal signal, String path, Object obj, Action callback = null )
    {
	    String jsonString = null ;
	    try{ jsonString = JsonConvert.SerializeObject( obj ); }
	    catch( Exception e ){ Ext.Debugging.DebugX.LogWarning( e ); }
	    yield return null ;
	    if( Ext.Async.CancellableSignal.IsCanceled( signal ) ) yield break ;
	    
		// When serialization failed or gave empty text, nothing is written, yet the callback still
		// runs.
		if( false == String.IsNullOrEmpty( jsonString ) )
		{
            try{ WriteAllText( path, jsonString ); }
		    catch( System.Exception e ){ Ext.Debugging.DebugX.LogWarning( e ); }
		}
	    yield return null ;
	    if( Ext.Async.CancellableSignal.IsCanceled( signal ) ) yield break ;
		
	    if( null != callback ) callback.Invoke();
	}

	/// <summary>
	/// A missing file, failed read or bad JSON all reach the callback as null, so callers cannot
	/// tell them apart.
	/// </summary>
	public static IEnumerator OnLoadTask<T>( Ext.Async.CancellableSignal signal, String path, Action<T> callback = null ) where T : class
    {
        if( false == Exists( path ) )
        {
            if( null != callback ) callback.Invoke( null );
            yield break ;
        }
        
        String jsonString = null ;
        try{ jsonString = ReadAllText( path ); }
        catch( System.Exception e ){ Ext.Debugging.DebugX.LogWarning( e ); }
	    yield return null ;
	    if( Ext.Async.CancellableSignal.IsCanceled( signal ) ) yield break ;
	    
        T map = null ;
		if( false == String.IsNullOrEmpty( jsonString ) )
		{
            try{ map = JsonConvert.DeserializeObject<T>( jsonString ); }
            catch( System.Exception e ){ Ext.Debugging.DebugX.LogWarning( e ); }
		}
	    
	    if( null != callback ) callback.Invoke( map );
    }
}

}
