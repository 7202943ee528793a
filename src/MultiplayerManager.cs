using System.Collections.Generic;
using Photon.Pun;
using SelvoVik.OutOfSpace.UI;
using UnityEngine;

/// <summary>
/// The players of the match: the lobby lists this client's players (LocalPlayerDatas); the match
/// spawns a character for each of them, and every character, local or remote, adds itself to
/// playerCharacters when it is network-instantiated. Lives across scenes.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager instance;

    public const string PlayerPrefabName = "PlayerCharacter";

    public List<PlayerCharacter> playerCharacters = new List<PlayerCharacter>();
    public List<PlayerCharacter> localPlayerCharacters = new List<PlayerCharacter>();
    public List<PlayerData> LocalPlayerDatas = new List<PlayerData>();

    public delegate void PlayerAdded(int playerIDLocal);
    /// <summary>Raised by each player character once it is added, with its local player id.</summary>
    public PlayerAdded OnPlayerAdded;

    /// <summary>Players in the match, on every client.</summary>
    public int playerCount
    {
        get { return playerCharacters.Count; }
    }

    /// <summary>Players in the match that play on this client.</summary>
    public int localPlayersCount
    {
        get { return localPlayerCharacters.Count; }
    }

    /// <summary>True when every player of the match plays on this client.</summary>
    public bool IsLocal
    {
        get { return playerCount == localPlayersCount; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        OnPlayerAdded += HandSecondPlayerToBubbles;
    }

    /// <summary>
    /// The game screen's player bubble starts once a second local player is added: that player is
    /// its localPlayer, and it shows the first player while the two are 15+ apart.
    /// </summary>
    void HandSecondPlayerToBubbles(int playerIDLocal)
    {
        Bubbles bubbles = UIManager.Instance != null ? UIManager.Instance.GetComponentInChildren<Bubbles>(true) : null;
        if (bubbles == null || playerIDLocal != 1)
            return;
        bubbles.localPlayer = localPlayerCharacters[playerIDLocal];
        bubbles.gameObject.SetActive(true);
    }

    /// <summary>
    /// Network-instantiates one character per local player, at the spawn point of its local index.
    /// The instantiation data carries the PlayerData first, then that index.
    /// </summary>
    public void InstantiateLocalPlayers()
    {
        Transform[] spawnPoints = PlayerSpawner.Instance != null ? PlayerSpawner.Instance.playerInstantiatePos : null;

        for (int i = 0; i < LocalPlayerDatas.Count; i++)
        {
            Vector3 position = spawnPoints != null && spawnPoints.Length > 0 ? spawnPoints[i % spawnPoints.Length].position : Vector3.zero;
            PhotonNetwork.Instantiate(PlayerPrefabName, position, Quaternion.identity, 0, new object[] { LocalPlayerDatas[i], i });
        }
    }

    /// <summary>
    /// Forgets the match's characters; with resetPlayerData also the lobby's local players.
    /// </summary>
    public void Reset(bool resetPlayerData)
    {
        playerCharacters.Clear();
        localPlayerCharacters.Clear();
        if (resetPlayerData)
            LocalPlayerDatas.Clear();
    }
}
