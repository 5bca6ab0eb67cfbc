/*
 * Displays one table row with its name, payout, time left, the player's rank, an info note and the
 * leader's picture, and opens the table on click. Only the table id is stored, and every read of
 * Table fetches the current data from TableManager. ResetDisplay therefore refreshes the row from
 * the latest data, and Update keeps the countdown current.
 */
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class TableListItem : MonoBehaviour
{
	#region Fields & Properties
	
	[SerializeField]
	private UILabel tableNameLabel;
	[SerializeField]
	private UILabel timeRemainingLabel;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private ProfilePicture profilePicture;
	[SerializeField]
	private UILabel payoutLabel;
	[SerializeField]
	private UILabel infoLabel;

	private int tableId;
	/// <summary>
	/// Setting stores only the id, or -1 for null; getting looks the table up again on each read.
	/// </summary>
	public PokerTableResponse Table
	{
		get { 
            return TableManager.GetTableByID(tableId);
		}
		private set
		{
            tableId = -1;
            if(value != null)
                tableId = value.TableId;
		}
	}
	#endregion
	#region Monobehaviour Methods
	private void Update()
	{
		// Re-reads the remaining time every frame for as long as the table can still be found.
		if(Table != null)
		{			
			timeRemainingLabel.text = TableManager.GetRemainingTimeString(tableId, true);
		}
	}
	#endregion
	#region Functions
	
	public void UpdateDisplay(PokerTableResponse table)
	{
		Table = table;

		tableNameLabel.text = table.Name;
        payoutLabel.text = Rewards.GetTotalPayout(table).ToString();

		infoLabel.enabled = false;

		// one of these conditions should always hold true if we've added the table to the list
		PokerTableUserResponse currentUser = table.Users.FirstOrDefault(u => u.UserId == UserData.UserID);
		
		// The first note needs a non-creator with an entry, no positive score and no last played
		// date; otherwise a nudged user with no positive score gets the second note, and anyone
		// else gets none.
		if (table.CreatorUserId != UserData.UserID && currentUser != null && currentUser.HighScore <= 0 && currentUser.LastPlayedDate == null) {
			infoLabel.enabled = true;
			infoLabel.text = Localization.Get("323");
		} else if (currentUser != null && currentUser.NudgedOnThisTable && currentUser.HighScore <= 0) {
			infoLabel.enabled = true;
			infoLabel.text = Localization.Get("324");
		}
		timeRemainingLabel.text = TableManager.GetRemainingTimeString(tableId, true);
		SetRankLabel();

		SetProfilePicOfLeader();
	}
    
    public void ResetDisplay()
    {
		if(Table != null)
			UpdateDisplay(Table);
    }

	private void SetRankLabel() 
    {
        PokerTableUserResponse user = Table.Users.FirstOrDefault(u => u.UserId == UserData.UserID);
        
        if (user != null) 
        {
			if (user.HighScore > 0) 
            {
				// have a highscore!
                int place = Table.Users.ToList().FindIndex(delegate(PokerTableUserResponse tableUser)
				{
					return tableUser.UserId == UserData.UserID;
				}) + 1;
			
				rankLabel.text = string.Format(Localization.Get("330"), place);
			} 
            else 
            {
				// play this table!
		        rankLabel.text = Localization.Get("426");
			}
		} 
        else 
        {
			// you should never get here
			rankLabel.text = Localization.Get("427");
		}
	}

	private void SetProfilePicOfLeader() 
    {
        // The first entry in Table.Users is treated as the leader; without a positive score an
        // empty picture is shown.
        PokerTableUserResponse topUser = Table.Users.First();
        
        if (topUser.HighScore > 0) 
        {
            profilePicture.SetTableUserPicture(topUser);
        } 
        else 
        {
			profilePicture.SetEmptyProfilePicture();
		}
    }
	#endregion
	#region Event Handlers
    
    // used by UIButton's OnClick slot
    public void PlayTable() 
    {
        // A required app update blocks opening the table and shows the update prompt instead.
        if (UserData.UserNeedsToUpdate) 
        {
            UserData.AskUserToUpdateApp(false);
        }
        else
        {
            // The current table is set before the screen switch.
            GameManager.CurrentTable = Table;
            ScreenManager.GoToScreen(GameScreenType.TableDetails, true);
        }
    }
    #endregion
}
