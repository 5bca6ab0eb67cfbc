/*
 * An A to Z index strip. A click picks a letter from its height on the collider and asks the
 * friends list to jump to the first friend with that initial, or else to the start of the nearest
 * earlier initial.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FastScroll : MonoBehaviour
{
    public BoxCollider colliderSpace;
    
    private FacebookFriendsList container;
    private List<FacebookUser> friendList;

    private void OnClick()
    {
        Scroll();
    }

    public void SetFriendsInList(FacebookFriendsList parent, List<FacebookUser> friends)
    {
        container = parent;
        friendList = friends;
    }

    private void Scroll()
    {
        if (friendList == null)
            return;

        // The collider's height is split into 26 equal letter bands.
        var cellWidth = colliderSpace.size.y / 26f;
        var offset = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)).y + 0.5f * colliderSpace.size.y;
        // offset runs from 0 at the bottom to the full height at the top; band 0 at the bottom
        // gives 90, 'Z', and band 25 at the top gives 'A'.
        var character = (char)(90 - Mathf.FloorToInt(offset / cellWidth));
        var targetFriendIndex = 0;
        // Needs a non-empty list and non-empty names; PopulateList passes the list only when it
        // has entries.
        var oldChar = char.ToUpper(friendList[0].FullName[0]);

        // Example with initials A, C, C, E and target D: index 1 is kept as the start of C, then E
        // stops the scan, so the jump goes to 1.
        for (var i = 0; i < friendList.Count; i++)
        {
            var currChar = char.ToUpper(friendList[i].FullName[0]);

            if (currChar > character)
                break;

            if (currChar == character)
            {
                targetFriendIndex = i;
                break;
            }

            if (currChar != oldChar)
            {
                targetFriendIndex = i;
                oldChar = currChar;
            }
        }

        container.FastScroll(targetFriendIndex);
    }
}
