/*
 * A Unity component that shows a profile picture in its UITexture. Each Set method first clears
 * the texture, then either picks a placeholder from ReferenceManager or starts a FacebookLoader
 * coroutine. That coroutine fills the texture in later and sets DidLoadingFail if loading fails.
 * Disabling the component clears the picture unless clearPictureOnDisable is turned off.
 */
using UnityEngine;

using System;
using BradaNo.SwapDrop.Web.Contracts;

public class ProfilePicture : MonoBehaviour 
{
	#region Public Vars 
	public bool DidLoadingFail { get{ return didLoadingFail; } private set{ didLoadingFail = value; } }
	#endregion
	#region Private Vars
	[SerializeField] private UITexture texture;
	[SerializeField] private bool clearPictureOnDisable = true;
	bool didLoadingFail;
	#endregion
	#region Properties
	private Texture loadingTexture { get { return ReferenceManager.Object.ProfilePictureLoading; } }
	private Texture emptyTexture { get { return ReferenceManager.Object.ProfilePictureEmpty; } }
	private Texture offlineTexture { get { return ReferenceManager.Object.ProfilePictureUserOffline; } }
	#endregion
	#region Unity Event Functions
	void OnDisable() 
	{
		if(clearPictureOnDisable)
			ClearProfilePicture();
	}
	#endregion
	#region Public Functions
	public void SetPlayerPicture() 
	{
		ClearProfilePicture();
		// With no Facebook id for the local user there is nothing to download, so the offline
		// placeholder is shown.
		if(UserData.FacebookData == null || string.IsNullOrEmpty(UserData.FacebookData.Id))
		{
			texture.mainTexture = ReferenceManager.Object.ProfilePictureUserOffline;
		}
		else
		{
			var onFailure = new Action(()=>{
				DidLoadingFail = true;
			});
			CoroutineRunner.RunCoroutine(FacebookLoader.LoadFacebookProfilePic( UserData.FacebookData, texture, null, onFailure ));
		}
	}
	
	public void SetTableUserPicture( PokerTableUserResponse user )
	{
		ClearProfilePicture();
		if( user == null )
			texture.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;
		else if( string.IsNullOrEmpty( user.FacebookId ) )
		{
			// Only the local user gets the offline placeholder; another user without a Facebook id
			// keeps the cleared texture.
			if( user.UserId == UserData.UserID )
				texture.mainTexture = ReferenceManager.Object.ProfilePictureUserOffline;
		}
		else
		{
			var onFailure = new Action(()=>{
				DidLoadingFail = true;
			});
			// The id overload looks the user up through SocialMediaManager first, so an id alone
			// is enough here.
			CoroutineRunner.RunCoroutine(FacebookLoader.LoadFacebookProfilePic( user.FacebookId, texture, null, onFailure ));
		}
	}
	
	public void SetFBUserPicture( FacebookUser fbUser )
	{
		ClearProfilePicture();
		if( fbUser == null )
			texture.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;
		else
		{
			var onFailure = new Action(()=>{
				DidLoadingFail = true;
			});
			CoroutineRunner.RunCoroutine(FacebookLoader.LoadFacebookProfilePic( fbUser, texture, null, onFailure ));
		}
	}

	public void SetEmptyProfilePicture()
	{
		ClearProfilePicture();
		if( texture != null )
		{
			texture.mainTexture = emptyTexture;
		}
	}

	public void ClearProfilePicture()
	{
		if(texture != null)
		{
			texture.mainTexture = null;
		}
	}
	#endregion
}
