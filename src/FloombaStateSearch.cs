using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the next task from what the robot holds and its type. Every branch ends in a new state.
/// </summary>
public class FloombaStateSearch : SimpleStateMachine.State
{
    // this time we introduce a floomba variable that we'll read as the class we want from the object
    // refer to the FloombaStateSearch class for a guide on how to use this variable
    Floomba floomba;

    public FloombaStateSearch() { }

    public override void OnStateEnter()
    {
        // we read the given obj as a Floomba                          
        floomba = (Floomba)stateMachine.obj;

        // NOTE: when storing a grabobject, it goes priority order, meaning that first it tries to find a BBQ,
        //  if it does, it opens the door and sets it on the target module, and then starts the next state
        //  if not, it searches for a refrigerator, and so on, opening the module.
        if (floomba.isGrabbing)
        {
            if (floomba.type == Floomba.FloombaType.Food) //this goes first so the floomba dealing with food can interact with the grabobjects before doing other things.
            {
                if (floomba.grabbing is Fruit || floomba.grabbing is GrabObjectEnemy)
                {
                    Floomba.SearchFlag flag = Floomba.SearchFlag.Storing | Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable | Floomba.SearchFlag.Sort;
                    // targetModule is cleared here, so after the FindModule calls it only holds a
                    // module found in this pass.
                    floomba.targetModule = null; //sets target module to null so it doenst repeat the same module over and over if it doesnt find a module with heater/esb
                    //First, ignore fruit or food with other values and find hungry players and give food
                    if (floomba.grabbing is Fruit && (floomba.grabbing as Fruit).hungerRecovery != GameValues.Instance.FruitHungerRecovery)
                    {
                        PlayerCharacter charac = MultiplayerManager.instance.playerCharacters.Find(p => p.playerStamina.currentHunger < GameValues.Instance.HungerMax && (p.playerStamina.currentHunger > (float)GameValues.Instance.HungerCritical * (float)GameValues.Instance.HungerMax) && !(p.grabbing is Fruit) &&  p.GetCurrentRoom().ReachableRooms().Contains(floomba.GetCurrentRoom()));
                        if (charac)
                        {
                            floomba.targetCharacter = charac;
                            StartState(new FloombaStateDeliverToPlayer());
                            return;
                        }
                    }

                    // Enemies and fruit with the plain recovery value try a heater first.
                    if (floomba.grabbing is Fruit && (floomba.grabbing as Fruit).hungerRecovery == GameValues.Instance.FruitHungerRecovery || floomba.grabbing is GrabObjectEnemy)
                    {
                        floomba.FindModule<ModuleHeater>(flag);
                    }

                    // Refrigerator and table are tried only if no heater was found, and the table
                    // only if no refrigerator was found.
                    if (!floomba.targetModule && !(floomba.FindModule<ModuleRefrigerator>(flag)))
                    {
                        floomba.FindModule<ModuleTable>(flag);
                    }

                    if (floomba.targetModule) //if there's a module with permanent heat/powered, try to store the item on it
                    {
                        StartState(new FloombaStateStoreGrabObject());
                    }
                    else
                    {   //Didnt find a refrigerator OR a BBQ? go to the baseCharge (meaning there are no cooking modules powered rn)
                        // Having nowhere to store the item, it goes to recharge and keeps holding
                        // it.
                        StartStateDelayed(new FloombaStateBaseRecharge(), 0.5f);
                    }

                    return;
                }
            }

            if (floomba.type == Floomba.FloombaType.Cleaner && floomba.grabbing is Bucket)
            {
                PlayerCharacter charac = MultiplayerManager.instance.playerCharacters.Find(p => (p.isSleeping || p.playerStamina.currentDirtiness > 0) && !p.dead && floomba.GetCurrentRoom().ReachableRooms().Contains(p.GetCurrentRoom()));
                // The player found above is used only once the bucket is full; an empty bucket is
                // filled first.
                if (!(floomba.grabbing as Bucket).isFull)
                {
                    StartState(new FloombaStateFillBucket());
                }
                else
                {
                    if (charac)
                    {
                        floomba.targetCharacter = charac;
                        StartState(new FloombaStateWakePlayer());
                    }
                    else if (floomba.FindModuleToWater())
                    {
                        StartState(new FloombaStateWaterWorkstation());
                    }
                    else
                    {
                        List<Module> faucets = floomba.FindModules<ModuleFaucet>(Floomba.SearchFlag.Reachable);
                        faucets.Add(ModuleFaucet.Instance);
                        faucets.RemoveAll(m => m.IsDirty);
                        // The shared faucet is dropped if any other clean faucet exists, so
                        // another faucet is chosen first.
                        if (faucets.Count > 1)
                            faucets.Remove(ModuleFaucet.Instance);
                        var dist = floomba.GetCurrentRoom().DistanceFromOtherRooms();
                        faucets.Sort((x, y) => dist[x.currentRoom].CompareTo(dist[y.currentRoom]));

                        // With every faucet dirty it recharges and keeps the bucket. A distance
                        // of 0 means the nearest faucet is in this room, so it drops the bucket
                        // and recharges instead of walking.
                        if (faucets.Count == 0)
                            StartStateDelayed(new FloombaStateBaseRecharge(), 0.5f);
                        else if (dist[faucets[0].currentRoom] == 0)
                        {//if it is in the same room as the only dirty place it drops the bucket and takes a break
                            floomba.grabbing.photonView.RPC("Ungrab", RpcTarget.AllViaServer);
                            floomba.grabbing = null;
                            StartStateDelayed(new FloombaStateBaseRecharge(), 0.5f);
                        }
                        else
                        {
                            floomba.targetModule = faucets[0];
                            StartState(new FloombaStateStoreGrabObject());
                        }
                    }
                }
                return;
            }
        }
        else
        {
            // when not grabbing an object:
            //  we search in order of priority, having search's order of search depend on the Floomba type

            // FOOD FLOOMBAS

            if (floomba.type == Floomba.FloombaType.Food)
            {
                // also, we want fridges and tables to be in a reachable spot, so we create a variable flag with the flags needed
                Floomba.SearchFlag flag = Floomba.SearchFlag.Storing | Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable;

                // first, search for a fridge
                floomba.targetModule = null; //sets target module to null so it doenst repeat the same module over and over if it doesnt find a module with heater/esb
                // cookModule ends up as a powered, reachable refrigerator or else a table, or
                // null.
                if (!(floomba.FindModule<ModuleRefrigerator>(flag)))
                {
                    floomba.FindModule<ModuleTable>(flag);
                }

                // and after that, find a heater
                Module cookModule = floomba.targetModule;
                floomba.targetModule = null;
                List<Module> heaters = floomba.FindModules<ModuleHeater>(Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable);
                // Heaters that cannot store and are not processing hold finished food to collect;
                // heaters that can store have room for raw food.
                List<Module> heaters_not_storing = heaters.FindAll(h => !h.canStoreItem && !h.IsProcessing);
                List<Module> heaters_storing = heaters.FindAll(h => h.canStoreItem);

                var player = MultiplayerManager.instance.playerCharacters.Find(p => p.playerStamina.currentHunger < GameValues.Instance.HungerMax && (p.playerStamina.currentHunger > (float)GameValues.Instance.HungerCritical * (float)GameValues.Instance.HungerMax) && !(p.grabbing is Fruit) && p.GetCurrentRoom().ReachableRooms().Contains(floomba.GetCurrentRoom()));

                //Cook foods, if a heater exists
                if (heaters_storing.Count > 0 || player)
                {
                    //We try to cook things from tables and storage first
                    List<Module> storageModules = floomba.FindModules<ModuleTable>(Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable| Floomba.SearchFlag.Sort);
                    storageModules.AddRange(floomba.FindModules<ModuleRefrigerator>(Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable | Floomba.SearchFlag.Sort));
                    storageModules.Sort((x, y) => Vector3.Distance(floomba.transform.position, x.transform.position).CompareTo(Vector3.Distance(floomba.transform.position, y.transform.position)));
                    foreach (var storage in storageModules)
                    {
                        ModuleTable mod_table = storage as ModuleTable;
                        ModuleRefrigerator mod_fridge = storage as ModuleRefrigerator;
                        // Any storage that is not a table is read as a refrigerator.
                        var itemsToCheck = mod_table ? mod_table.storedObjects : mod_fridge.storedItems;
                        foreach (var foodInModule in itemsToCheck)
                        {
                            // Food with a different recovery value is taken only when a hungry
                            // player was found, and raw food only when a heater has room.
                            if(player && foodInModule is Fruit && (foodInModule as Fruit).hungerRecovery != GameValues.Instance.FruitHungerRecovery)
                            {
                                floomba.targetGrabobject = foodInModule;
                                StartState(new FloombaStateGrabObject());
                                return;
                            }

                            if (heaters_storing.Count > 0) {
                                if ((foodInModule is Fruit && (foodInModule as Fruit).hungerRecovery == GameValues.Instance.FruitHungerRecovery) || foodInModule is GrabObjectEnemy)
                                {
                                    floomba.targetGrabobject = foodInModule;
                                    StartState(new FloombaStateGrabObject());
                                    return;
                                }
                            }
                        }
                    }
                }

                // Finished food is taken from a heater only if there is a fridge or table to put
                // it in.
                if (heaters_not_storing.Count > 0 && cookModule)
                {
                    floomba.targetGrabobject = heaters_not_storing[0].StoredItem;
                    StartState(new FloombaStateGrabObject());
                    return;
                }

                //Try grabbing displayed food items still freshly sprouted
                List<Module> garden = floomba.FindModules<ModuleHorta>(Floomba.SearchFlag.Powered | Floomba.SearchFlag.Reachable | Floomba.SearchFlag.Sort);
                if(garden.Count>0)
                {
                    garden.Sort((x, y) => Vector3.Distance(floomba.transform.position, x.transform.position).CompareTo(Vector3.Distance(floomba.transform.position, y.transform.position)));
                    // Garden produce is picked only if there is somewhere to store or cook it.
                    if (cookModule || heaters_storing.Count > 0)
                    {
                        foreach (var g in garden)
                        {
                            if(g.StoredItem!=null)
                            {
                                floomba.targetGrabobject = g.StoredItem;
                                StartState(new FloombaStateGrabObject());
                                return;
                            }
                        }
                    }
                }
            }

            // CLEANER FLOOMBAS

            if (floomba.type == Floomba.FloombaType.Cleaner)
            {
                // the first objective is to try and wake the players up, or clean them if they're already awake & dirty.
                foreach (var playerChar in MultiplayerManager.instance.playerCharacters)
                {
                    if (playerChar.isSleeping || playerChar.playerStamina.currentDirtiness > 0)
                    {
                        //Also if the player is in a reachable room and theres a bucket...
                        if (!playerChar.dead && floomba.GetCurrentRoom().ReachableRooms().Contains(playerChar.GetCurrentRoom()) && floomba.FindBucket())
                        {
                            floomba.targetCharacter = playerChar;
                            StartState(new FloombaStateGrabObject());
                            return;
                        }
                    }
                }

                //the second objective is to water the nearby plants
                if (floomba.FindModuleToWater() && floomba.FindBucket())
                {
                    StartState(new FloombaStateGrabObject());
                    return;
                }

                //reserve the full buckets for watering players & plants
                Bucket unclaimedDirtyBucket = Bucket.buckets.Find(b => !b.isFull && !b.isBeingGrabbed && b.roomWhenLastDroppedOrStored.ReachableRooms().Contains(floomba.GetCurrentRoom()));
                if (unclaimedDirtyBucket)
                {
                    floomba.targetGrabobject = unclaimedDirtyBucket;
                    StartState(new FloombaStateGrabObject());
                    return;
                }
            }
        }

                //If there's no applicable code for the floomba type if it is not grabbing, or if it is but nothing matches the above, 
        StartStateDelayed(new FloombaStateBaseRecharge(), 0.5f);
    }
}
