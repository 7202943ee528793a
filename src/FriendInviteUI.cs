using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's friend list: friends come from the store platform, listed a page (tab) at a
/// time, one button each; an invite carries the room's connection string.
/// </summary>
public class FriendInviteUI : MonoBehaviour
{
    /// <summary>The page's slots, in order; a slot shows a friend's name and invites that friend.</summary>
    public List<Button> friendButtons = new List<Button>();

    // No store platform runs here, so the list stays empty unless something fills it.
    public List<string> friends = new List<string>();

    private int tab;
    private string invitedFriend;

    private void OnEnable()
    {
        RefreshFriendList();
    }

    public void RefreshFriendList()
    {
        int tabs = Mathf.Max(1, Mathf.CeilToInt(friends.Count / (float)friendButtons.Count));
        tab = Mathf.Clamp(tab, 0, tabs - 1);
        for (int i = 0; i < friendButtons.Count; i++)
        {
            int friend = tab * friendButtons.Count + i;
            friendButtons[i].gameObject.SetActive(friend < friends.Count);
            if (friend < friends.Count)
                friendButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = friends[friend];
        }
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

    /// <summary>
    /// Invites the friend in the page's slot: at once from a room, otherwise the lobby opens a
    /// private room and sends the invite once it is joined.
    /// </summary>
    public void ChooseFriend(int slot)
    {
        invitedFriend = friends[tab * friendButtons.Count + slot];
        if (PhotonNetwork.InRoom)
        {
            FriendInviteListener.Instance.SetupConnectionString(false);
            SendInvite();
            return;
        }
        FriendInviteListener.Instance.isSendingInvite = true;
        PlayerSelectUI lobby = GetComponentInParent<PlayerSelectUI>();
        lobby.isPrivate = true;
        lobby.StartMatchmaking();
    }

    public void SendInvite()
    {
        Debug.Log("Invite sent to " + invitedFriend + ": " + FriendInviteListener.Instance.GetInviteRoomName());
    }
}
