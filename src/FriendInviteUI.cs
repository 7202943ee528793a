using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The lobby's friend list: friends come from the store platform, listed a page (tab) at a
/// time; an invite carries the room's connection string.
/// </summary>
public class FriendInviteUI : MonoBehaviour
{
    public TextMeshProUGUI friendListText;
    public int friendsPerTab = 8;

    // No store platform runs here, so the list stays empty unless something fills it.
    public List<string> friends = new List<string>();

    private int tab;

    private void OnEnable()
    {
        RefreshFriendList();
    }

    public void RefreshFriendList()
    {
        int tabs = Mathf.Max(1, Mathf.CeilToInt(friends.Count / (float)friendsPerTab));
        tab = Mathf.Clamp(tab, 0, tabs - 1);
        List<string> page = friends.GetRange(tab * friendsPerTab, Mathf.Min(friendsPerTab, friends.Count - tab * friendsPerTab));
        if (friendListText)
            friendListText.text = string.Join("\n", page);
    }

    public void OnNextFriendTab()
    {
        tab++;
        RefreshFriendList();
    }

    public void OnPreviousFriendTab()
    {
        tab = Mathf.Max(0, tab - 1);
        RefreshFriendList();
    }

    public void SendInvite()
    {
        Debug.Log("Invite sent: " + FriendInviteListener.Instance.GetInviteRoomName());
    }
}
