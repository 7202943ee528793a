/*
 * Keeps one networked pet per pet bed. The master client spawns it on first construction, passing
 * this bed's view id as instantiation data. Later constructions reposition and reactivate the pet,
 * and deconstruction hides it. The bed's owner picks the material and sends it to all clients so
 * every copy of the pet matches.
 */
using Photon.Pun;
using Sirenix.OdinInspector;
using UnityEngine;

public class ModulePets : Module
{
    [Title("Pets")]
    public GameObject petPrefab;
    public Transform bedCenter,bedFront;
    public Pet pet;
    [HideInInspector]
    public Material material;

    void SpawnPet()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            object[] data = new object[] { photonView.ViewID };
            pet = PhotonNetwork.InstantiateSceneObject(petPrefab.name, bedCenter.position, storeTransform.rotation, 0, data).GetComponent<Pet>();
            // Runs on all clients, including the master, which already holds the pet reference.
            photonView.RPC(nameof(SetPetMaterial), RpcTarget.All);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (photonView.IsMine)
        {
            int index = GetComponent<RandomMaterial>().GetRandomUnlockedIndex();
            // Sending an index rather than a material keeps every client's choice identical, since
            // each indexes its own RandomMaterial.materials list.
            photonView.RPC(nameof(GetRandomMaterial), RpcTarget.All, index);
        }
    }

    [PunRPC]
    public void SetPetMaterial()
    {
        // Clients that did not spawn the pet have no reference, so they look for the Pet whose
        // instantiation data holds this bed's view id.
        if (!pet)
        {
            pet = System.Array.Find(FindObjectsOfType<Pet>(), p => photonView.ViewID.Equals(p.photonView.InstantiationData[0]));
        }
        // Adds the pet to the shared Pet.pets list on each client receiving this RPC.
        Pet.pets.Add(pet);
        foreach (Renderer renderer in pet.characterModel.GetComponentsInChildren<Renderer>())
        {
            renderer.material = material;
        }

    }

    [PunRPC]
    public void GetRandomMaterial(int index)
    {
        material = GetComponent<RandomMaterial>().materials[index];
    }

    public override void OnConstructionStart()
    {
        if (pet == null)
        {
            SpawnPet();
        }
        else
        {
            pet.transform.position = bedCenter.position;
            pet.gameObject.SetActive(true);
        }
    }
    protected override void Update()
    {
        base.Update();

        if (pet != null)
        {
            // Prompts for fruit only while the pet rests and is not eating; with no pet the
            // balloon is left as is.
            if (pet.isResting && !pet.isEating)
            {
                tooltipBalloon.ShowBalloon("Object-Fruit");
            }
            else
            {
                tooltipBalloon.HideBalloon("Object-Fruit");
            }
        }
    }

    public override void OnConstruct()
    {
        AudioManager.PlayOneShot("event:/02_UI/04_Item_Build_Complete/pet_build_complete", transform.position);
    }

    public override void OnDeconstruct()
    {
        if (pet != null)
        {
            pet.gameObject.SetActive(false);
            pet.transform.position = bedCenter.position;
        }
    }

    public override void OnCancelProcessing(GrabObject input)
    {
        base.OnCancelProcessing(input);
        // Beyond the base behaviour, releases the stored item when one exists and the module drops
        // stored items on deconstruct.
        if (hasStoredItem && dropsStoredItemOnDeconstruct)
        {
            storedItem.Ungrab();
        }
    }
}
