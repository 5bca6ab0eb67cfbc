/*
 * Fetches Facebook user records through the Prime31 Facebook graphRequest call and loads their
 * profile pictures into UITextures. The request methods send the same field list and turn each
 * returned user dictionary into a FacebookUser via GetUserFromDictionary. They report through one
 * success or one failure callback. The picture coroutines share two static structures: a per-id
 * in-flight map, which makes a second request for the same id wait for the first, and a 50-entry
 * least-recently-used texture cache that destroys the textures it drops. The id-based coroutine
 * first resolves the user through SocialMediaManager, then hands off to the FacebookUser-based
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Prime31;
using BradaNo.SwapDrop.Web.Contracts;
using System.Linq;


public static class FacebookLoader{
	/// <summary>
	/// Shared by both picture coroutines; holds at most pictureCacheSize textures and owns them,
	/// destroying each one it evicts or replaces.
	/// </summary>
	private static TextureCache ProfilePicCache = new TextureCache();

	private const int pictureCacheSize = 50;

	public static void GetMeAsync( Action<FacebookUser> onSuccess, Action onFailure )
	{
		var parameters = new Dictionary<string, object>();
		// Asks for a 128x128 picture; GetUserFromDictionary reads its URL from the nested
		// picture.data.url entry this field produces.
		parameters.Add( "fields", "id, first_name, last_name, name, picture.width(128).height(128)" );
		Facebook.instance.graphRequest("me", HTTPVerb.GET, parameters, delegate( string error, object meObject ) {
			var meDictionary = meObject as IDictionary;
			if( error != null )
			{
				Debug.Log("GetMeAsync web command failed. Error: " + error);
				onFailure();
				return;
			}
			if( meDictionary == null )
			{
				Debug.Log("GetMeAsync web command failed. Returned meObject is null.");
				onFailure();
				return;
			}

			onSuccess( GetUserFromDictionary( meDictionary ) );
		} );
	}
	
	public static void GetRandomUsersAsync( List<string> ids, Action<IEnumerable<FacebookUser>> onSuccess, Action onFailure )
	{
		var parameters = new Dictionary<string, object>();
		parameters.Add( "fields", "id, first_name, last_name, name, picture.width(128).height(128)" );
		// A Graph request on the root path with an ids parameter returns one entry per id, keyed
		// by that id, which the loop below relies on.
		parameters.Add( "ids", ToCommaSeparatedList( ids ) );
		
		Facebook.instance.graphRequest("", HTTPVerb.GET, parameters, delegate( string error, object response ) {
			var responseDictionary = response as IDictionary;
			if( error != null )
			{
				Debug.Log("GetMeAsync web command failed. Error: " + error);
				onFailure();
				return;
			}
			if( responseDictionary == null )
			{
				Debug.Log("GetMeAsync web command failed. Returned meObject is null.");
				onFailure();
				return;
			}
			
			var users = new List<FacebookUser>();
			// Walks the requested ids rather than the response so results keep request order; an
			// id whose entry is not a dictionary is skipped.
			for( int i = 0; i < ids.Count; i++ )
			{
				var user = responseDictionary[ids[i]] as IDictionary;
				if( user != null )
					users.Add( GetUserFromDictionary(user) );
			}
			onSuccess( users );
		} );
	}
	
	public static void GetFriendsList( int pageSize, int pageIndex, Action<IEnumerable<FacebookUser>> onSuccess, Action onFailure )
	{
		var parameters = new Dictionary<string, object>();
		parameters.Add( "fields", "id, first_name, last_name, name, picture.width(128).height(128)" );
		Facebook.instance.graphRequest( "me/friends", HTTPVerb.GET, parameters, delegate( string error, object usersObject ) {
			if( error != null )
			{
				Debug.LogWarning( "GetFriendsList web command failed. Error: " + error );
				onFailure();
				return;
			}
			if( usersObject == null )
			{
				Debug.LogWarning( "GetFriendsList web command failed. Returned usersObject is null." );
				onFailure();
				return;
			}
			var userList = new List<FacebookUser>();
			// Friends come back as a list under the "data" key.
			var list = (usersObject as IDictionary)[ "data" ] as IList;
			foreach( var user in list )
				userList.Add( GetUserFromDictionary(user as IDictionary) );
			onSuccess( userList );
		} );
	}
	
	public static void GetUserData( IList<string> facebookIds, Action<IEnumerable<FacebookUser>> onSuccess, Action onFailure )
	{
		var parameters = new Dictionary<string, object>();
		parameters.Add( "ids", ToCommaSeparatedList( facebookIds ) );
		parameters.Add( "fields", "id, first_name, last_name, name, picture.width(128).height(128)" );
		
		Facebook.instance.graphRequest( string.Empty, HTTPVerb.GET, parameters, delegate( string error, object usersObject ) {
			if( error != null )
			{
				Debug.LogWarning( "GetUserData web command failed. Error: " + error );
				onFailure();
				return;
			}
			if( usersObject == null )
			{
				Debug.LogWarning( "GetUserData web command failed. Returned usersObject is null." );
				onFailure();
				return;
			}
			var userList = new List<FacebookUser>();
			var list = usersObject as IDictionary;
			// Results follow the response's own key order, not the order of facebookIds.
			foreach( var user in list.Values )
				userList.Add( GetUserFromDictionary(user as IDictionary) );
			onSuccess( userList );
		} );
	}

	/// <summary>
	/// Shows the cached picture for facebookID, or first resolves the FacebookUser through
	/// SocialMediaManager's cache and then starts the FacebookUser overload as a separate
	/// coroutine, so the picture may arrive after this coroutine has ended.
	/// </summary>
	public static IEnumerator LoadFacebookProfilePic( string facebookID, UITexture texture, Action onSuccess = null, Action onFailure = null )
	{
		// Waits out any download of the same id already running so the result can come from the
		// cache instead of a second download.
		while( FacebookIDPicturesCurrentlyDownloading.ContainsKey( facebookID ) )
		{
			yield return null;
		}
		if( ProfilePicCache.ContainsKey( facebookID ) )
		{
			texture.mainTexture = ProfilePicCache[ facebookID ];
			if(onSuccess != null)
				onSuccess();
		}
		else
		{
			// Allows one retrieval attempt: if downloads stop and the user is still not cached
			// after it, the empty picture is shown and onFailure runs.
			bool didTryToRetrieveUsers = false;
			while( !SocialMediaManager.FacebookUserCache.ContainsKey( facebookID ) )
			{
				// Retrieval is only started when none is running; otherwise the inner loop waits
				// for the running one, whose results may include this id.
				if( !SocialMediaManager.IsDownloadingFacebookUsers )
				{
					if( didTryToRetrieveUsers )
					{
						Debug.Log("Unable to retrieve FacebookUser while retrieving profile picture");
						texture.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;
						if(onFailure != null)
							onFailure();
						yield break;
					}
					didTryToRetrieveUsers = true;
					SocialMediaManager.RetrieveFacebookUsers( new string[]{ facebookID }, null, null );
				}
				while( SocialMediaManager.IsDownloadingFacebookUsers )
				{
					yield return null;
				}
			}
			var fbUser = SocialMediaManager.FacebookUserCache[ facebookID ];
			CoroutineRunner.RunCoroutine( FacebookLoader.LoadFacebookProfilePic( fbUser, texture, onSuccess, onFailure ) );
		}
	}
	
	/// <summary>
	/// Shows the loading picture while downloading PictureUrl, then caches and shows the result; on
	/// a web error or an empty URL it shows the empty picture and calls onFailure.
	/// </summary>
	public static IEnumerator LoadFacebookProfilePic( FacebookUser fbUser, UITexture texture, Action onSuccess = null, Action onFailure = null )
	{
		while( FacebookIDPicturesCurrentlyDownloading.ContainsKey( fbUser.Id ) )
		{
			yield return null;
		}
		if( ProfilePicCache.ContainsKey( fbUser.Id ) )
		{
			texture.mainTexture = ProfilePicCache[ fbUser.Id ];
			if(onSuccess != null)
				onSuccess();
		}
		else
		{
			if( !string.IsNullOrEmpty( fbUser.PictureUrl ) )
			{
				// Marked before the first yield so any other coroutine for this id waits at the
				// top instead of starting its own download.
				FacebookIDPicturesCurrentlyDownloading[ fbUser.Id ] = true;
				
				texture.mainTexture = ReferenceManager.Object.ProfilePictureLoading;
				var www = new WWW( fbUser.PictureUrl );
				
				yield return www;
				
				if( string.IsNullOrEmpty( www.error ) )
				{
					var newTexture = www.textureNonReadable;
					// The cache now owns this texture and destroys it when it is evicted or
					// replaced.
					ProfilePicCache[ fbUser.Id ] = newTexture;
					texture.mainTexture = newTexture;
					if(onSuccess != null)
						onSuccess();
				}
				else
				{
					Debug.Log("Web error while retrieving profile picture: " + www.error);
					texture.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;
					if(onFailure != null)
						onFailure();
				}
				// Runs on both outcomes, after the callbacks, so waiting coroutines resume only
				// once the cache is filled or the attempt has failed; after a failure a waiting
				// coroutine finds nothing cached and makes its own attempt.
				www.Dispose();
				FacebookIDPicturesCurrentlyDownloading.Remove( fbUser.Id );
			}
			else
			{
				Debug.Log("Can't download profile picture because FacebookUser has no picture URL");
				texture.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;
				if(onFailure != null)
					onFailure();
			}
		}
	}

	#region Helpers
	/// <summary>
	/// Builds a FacebookUser from one row: the id falls back to uid and the picture URL to
	/// pic_square; a null dictionary yields null, which callers add to their lists as is. The three
	/// name fields are read without a Contains check.
	/// </summary>
	private static FacebookUser GetUserFromDictionary( IDictionary userDictionary )
	{
		if( userDictionary == null )
			return null;
		
		var result = new FacebookUser();
		if( userDictionary.Contains( "id" ) )
			result.Id = userDictionary[ "id" ].ToString();
		else if( userDictionary.Contains( "uid" ) )
			result.Id = userDictionary[ "uid" ].ToString();

		result.FirstName = userDictionary[ "first_name" ].ToString();
		result.LastName = userDictionary[ "last_name" ].ToString();
		result.FullName = userDictionary[ "name" ].ToString();
		if( userDictionary.Contains( "picture" ) )
			result.PictureUrl = ( ( userDictionary[ "picture" ] as IDictionary ) [ "data" ] as IDictionary ) [ "url" ].ToString();
		else if( userDictionary.Contains( "pic_square" ) )
			result.PictureUrl = userDictionary[ "pic_square" ].ToString();
		return result;
	}
	
	/// <summary>
	/// Example: ["12", "34"] builds "12,34," and TrimEnd leaves "12,34"; an empty list gives an
	/// empty string.
	/// </summary>
	public static string ToCommaSeparatedList( IList<string> facebookIds )
	{
		string result = string.Empty;
		foreach( string id in facebookIds )
			result += id + ",";
		result = result.TrimEnd( ',' );
		return result;
	}
	
	/// <summary>
	/// Runs an FQL query through the fql Graph path and parses the "data" list the same way
	/// GetFriendsList does.
	/// </summary>
	private static void GetFacebookUsersFromFQL( string fql, Action<IEnumerable<FacebookUser>> onSuccess, Action onFailure )
	{
		var parameters = new Dictionary<string, object>();
		parameters.Add( "q", fql );
		Facebook.instance.graphRequest( "fql", HTTPVerb.GET, parameters, delegate( string error, object usersObject ) {
			if( error != null )
			{
				Debug.Log( "GetFacebookUsersFromFQL web command failed. Error: " + error );
				onFailure();
				return;
			}
			if( usersObject == null )
			{
				Debug.Log( "GetFacebookUsersFromFQL web command failed. Returned usersObject is null." );
				onFailure();
				return;
			}
			var userList = new List<FacebookUser>();
			var list = (usersObject as IDictionary)[ "data" ] as IList;
			foreach( var user in list )
				userList.Add( GetUserFromDictionary( user as IDictionary) );
			onSuccess( userList );
		} );
	}
	#endregion
	
	#region TextureCache
	/// <summary>
	/// Least-recently-used cache: the dictionary finds a node by id and cacheOrder keeps nodes from
	/// least to most recently used, so the front is the next to evict.
	/// </summary>
	private class TextureCache
	{
		private class CachedTexture
		{
			public string id;
			public Texture texture;
		}
		
		private Dictionary<string, LinkedListNode<CachedTexture>> cache = new Dictionary<string, LinkedListNode<CachedTexture>>( pictureCacheSize );
		private LinkedList<CachedTexture> cacheOrder = new LinkedList<CachedTexture>();
		
		public TextureCache()
		{}
		
		public bool ContainsKey( string id )
		{
			return cache.ContainsKey( id );
		}
		
		public Texture this[ string id ]
		{
			get
			{
				// Reading counts as use, so the node moves to the back. A missing id throws, so
				// callers check ContainsKey first.
				var node = cache[ id ];
				cacheOrder.Remove( node ); // more recently used: remove
				cacheOrder.AddLast( node ); // more recently used: add to end
				return node.Value.texture;
			}
			set
			{
				LinkedListNode<CachedTexture> cachedTextureNode = null;
				if( cache.ContainsKey( id ) )
				{
					cachedTextureNode = cache[ id ];
					cacheOrder.Remove( cachedTextureNode ); // more recently used: remove
					cacheOrder.AddLast( cachedTextureNode ); // more recently used: add to end
					// Storing the same texture again only refreshes its position; destroying it
					// here would destroy the texture being stored.
					if( cachedTextureNode.Value.texture == value )
						return;
					UnityEngine.Object.Destroy( cachedTextureNode.Value.texture );
				}
				else
				{
					// Dispose of old cache items until we have room for a new one in the cache
					while( cache.Count >= pictureCacheSize )
					{
						// Evicts from the front, destroying each evicted texture; with 50 entries,
						// storing a 51st id evicts only the least recently used one.
						cachedTextureNode = cacheOrder.First;
						UnityEngine.Object.Destroy( cachedTextureNode.Value.texture );
						cache.Remove( cachedTextureNode.Value.id );
						cacheOrder.Remove( cachedTextureNode );
					}
					// Reuses the last evicted node when there was one; Remove has already detached
					// it from the list, so AddLast can take it.
					cachedTextureNode = cachedTextureNode ?? new LinkedListNode<CachedTexture>(new CachedTexture());
					cachedTextureNode.Value.id = id;
					cacheOrder.AddLast( cachedTextureNode );
				}
				cachedTextureNode.Value.texture = value;
				cache[ id ] = cachedTextureNode;
			}
		}
	}
	#endregion

	#region Private Vars
	/// <summary>
	/// Ids whose picture is being downloaded; only key presence is checked, the stored value is not
	/// read.
	/// </summary>
	private static Dictionary<string, bool> FacebookIDPicturesCurrentlyDownloading = new Dictionary<string, bool>();
	#endregion
}
