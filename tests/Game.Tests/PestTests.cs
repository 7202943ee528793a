/*
 * Tests for pests, eggs and floor dirt in a solo match. They are driven by scripted input, single
 * frame steps and direct RPCs. StartSoloMatch can pass achievement names to the match, and it
 * records player 0 and the room the player starts in as static fields that the helpers and tests
 * read. Dirt paints floor dirt by buffered RPC, SpawnAlien spawns a Cockroach and registers it as
 * an enemy, and TakeFullBucket and Ahead work from where player 0 faces. Several tests poll, with
 * a cap, for a log line or a flag instead of waiting a fixed time.
 */
using System.Linq;
using Photon.Pun;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Pests, eggs and dirt (J51-J67), in a solo match through the host.</summary>
    public class PestTests
    {
        /// <summary>
        /// Static and rewritten by StartSoloMatch, so every test calls it first.
        /// </summary>
        static PlayerCharacter player;
        static ShipRoom room;

        static void StartSoloMatch(params string[] achievements)
        {
            TestGame.StartSoloMatch(achievements);
            player = TestGame.P1;
            // The room is wherever player 0 starts, not the entrance room looked up by name.
            room = player.GetCurrentRoom();
        }

        static void Dirt(DirtType type, Vector3 position, float scale)
        {
            // AllBuffered keeps the paint for clients that join later. In these tests a scale of
            // 0.1 already dirties the room, and 0.3 covers more than cellsToTrashBags cells.
            PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, type, position, 0f, scale);
        }

        static Cockroach SpawnAlien(Vector3 position)
        {
            var alien = TestGame.Spawn<Cockroach>("Alien", position);
            // Registered by hand, so SpawnManager.Instance.Enemies includes it. J61 relies on this
            // when it expects the list to be empty after death.
            SpawnManager.Instance.Enemies.Add(alien);
            return alien;
        }

        // Player 0 turns to face along a diagonal, picks up a bucket and fills it (debug keys 0, 8).
        static Bucket TakeFullBucket()
        {
            TestGame.Play("axis 0 MoveVertical 1 0.1", "wait 0.5");
            var bucket = (Bucket)TestGame.GrabNew("GrabObject_Bucket");
            TestGame.Play("key Alpha0", "key Alpha8", "wait 0.2");
            Assert.Same(bucket, player.grabbing);
            // Asserted here, so every caller starts with a full bucket in hand.
            Assert.True(bucket.isFull);
            return bucket;
        }

        static Vector3 Ahead(float distance)
        {
            // A point straight ahead of player 0, used to place an alien in the player's path.
            return player.transform.position + player.transform.forward * distance;
        }

        [Fact]
        public void J62_J63_DirtPaintedOnTheFloorMakesTheRoomDirty()
        {
            StartSoloMatch();
            Assert.False(room.IsDirty);

            // A small splash at the room centre is enough.
            Dirt(DirtType.Alien, room.centeredPosition, 0.1f);
            TestGame.Play("wait 1");

            Assert.True(room.IsDirty);
            // A room is dirty once at least DirtThreshold of its cells are dirty.
            Assert.True(room.DirtPositions().Count >= GameValues.Instance.DirtThreshold);
            Assert.True(PaintDirtManager.Instance.IsDirty(room.centeredPosition));
        }

        [Fact]
        public void J51_AWaveLaysEggsInTheDirtyRoomOfThePlayer()
        {
            StartSoloMatch();
            Dirt(DirtType.Alien, room.centeredPosition + new Vector3(-2, 0, 2), 0.2f);
            // Captures log output while inside the using block. The text is read after it closes.
            var log = new TestGame.Log();
            using (log)
            {
                // The wave timer runs slower while the difficulty adjustment is below zero.
                for (int i = 0; i < 60 && !log.ToString().Contains("Wave 1 "); i++)
                    TestGame.Play("wait 5");
                // 5 s more after the first wave's log line, so its eggs are placed.
                TestGame.Play("wait 5");
            }

            // The first wave is sized by the ship's rooms.
            int size = Mathf.RoundToInt(GameValues.Instance.WaveSizeStart + GameValues.Instance.WaveSizeIncreasePerRoom * RoomManager.Instance.RoomCount);
            // For example, WaveSizeStart 2, WaveSizeIncreasePerRoom 0.4 and 3 rooms give 3.2,
            // which rounds to 3 eggs.
            Assert.Contains("Wave 1 - Spawning " + size + " eggs.", log.ToString());
            Assert.NotEmpty(room.eggsInside);
            // Every egg must either sit on a door or lie on a dirty cell of the room grid.
            foreach (Egg egg in room.eggsInside)
                Assert.True(egg.door != null || room.dirtGrid[egg.GridPosition], "an egg on a clean cell");
        }

        [Fact]
        public void J52_AnEggGrowsAndHatchesAnAlienWithADirtBurst()
        {
            StartSoloMatch();
            Dirt(DirtType.Alien, room.centeredPosition + new Vector3(-2, 0, 2), 0.2f);
            TestGame.Play("wait 1");
            // Spawns one egg directly, without waiting for a wave.
            SpawnManager.Instance.SpawnEggs(room, 1, 1f);
            TestGame.Play("wait 1");
            Egg egg = Assert.Single(room.eggsInside);
            Vector3 at = egg.transform.position;
            // Baseline, so the burst at hatching shows as an increase.
            int dirtBefore = room.DirtPositions().Count;

            // At 70% of the egg timer, the egg is at animation stage 2.
            TestGame.Play("wait " + GameValues.Instance.GetEggSpawnTimer() * 0.7f);
            Assert.Equal(2, egg.currentAnimationStage);
            // The rest of the timer plus 2 s, long enough to hatch.
            TestGame.Play("wait " + (GameValues.Instance.GetEggSpawnTimer() * 0.3f + 2));

            // Unity's equality treats a destroyed object as null, so this shows the egg is gone.
            Assert.True(egg == null);
            // The hatched alien is the only registered enemy, and it appears within 3 units of the
            // egg.
            EnemyAI alien = Assert.Single(SpawnManager.Instance.Enemies);
            Assert.True(Vector3.Distance(at, alien.transform.position) < 3);
            Assert.True(room.DirtPositions().Count > dirtBefore);
        }

        [Fact]
        public void J55_J56_TheAlienWalksToTheCoreHidesAndDirtiesIt()
        {
            StartSoloMatch();
            var alien = SpawnAlien(room.centeredPosition);
            TestGame.Play("wait 1");
            // With no other module present, the alien targets the room core.
            Assert.Same(room.roomCore, alien.TargetModule);
            Assert.False(room.roomCore.IsDirty);

            // 8 s to reach the core and dirty it.
            TestGame.Play("wait 8");

            Assert.True(room.roomCore.IsDirty);
            Assert.True(Vector3.Distance(alien.transform.position, room.roomCore.transform.position) < 2);
        }

        [Fact]
        public void J55_AnAlienHatchedOnADoorTargetsAModuleOnceInARoom()
        {
            StartSoloMatch();
            // A door shared by two rooms.
            ModuleDoor door = room.spaceshipDoors.First(d => d.ConnectedRooms.Length == 2);
            var log = new TestGame.Log();
            Cockroach alien;
            using (log)
            {
                // A door's egg slots lie off both rooms' floors; the alien hatches there.
                alien = SpawnAlien(door.eggPositionPos[0].position + Vector3.up * 0.5f);
                // Two seconds at the door slot, where the alien belongs to no room.
                TestGame.Play("wait 2");
                Assert.Null(alien.lastRoom);
                // Moved into the room to see whether it then picks a target.
                alien.transform.position = room.centeredPosition;
                TestGame.Play("wait 1");
            }

            // Choosing a target with no last room must not throw.
            Assert.DoesNotContain("NullReferenceException", log.ToString());
            Assert.Same(room.roomCore, alien.TargetModule);
        }

        [Fact]
        public void J60_ThrownWaterStunsTheAlienAndItCanBeCarried()
        {
            StartSoloMatch();
            Bucket bucket = TakeFullBucket();
            // Placed 1.5 units ahead, in the path of the throw.
            var alien = SpawnAlien(Ahead(1.5f));

            // One throw both empties the bucket and stuns the alien.
            TestGame.Play("press 0 UseItem", "wait 0.2");
            Assert.True(alien.Vulnerable.isStunned);
            Assert.False(bucket.isFull);

            // Drops the empty bucket, steps forward for 0.2 s, and picks up the stunned alien.
            TestGame.Play("press 0 Drop", "wait 0.3", "axis 0 MoveVertical 1 0.2", "wait 0.3", "press 0 Interact", "wait 0.5");
            Assert.Same(alien.GetComponent<GrabObjectEnemy>(), player.grabbing);
            // While carried, the alien is still stunned after 20 s.
            TestGame.Play("wait 20");
            Assert.True(alien.Vulnerable.isStunned);

            // Once dropped, 20 s is enough for the stun to wear off.
            TestGame.Play("press 0 Drop", "wait 20");
            Assert.False(alien.Vulnerable.isStunned);
        }

        [Fact]
        public void J57_AFullBucketNearbyScaresTheAlienAway()
        {
            StartSoloMatch();
            TakeFullBucket();
            var alien = SpawnAlien(Ahead(2.5f));

            for (int i = 0; i < 30 && alien.scared == 0; i++)
                StandIn.Engine.Frame();
            // Frames are stepped one at a time, at most 30, until scared is set, and it must then
            // be exactly 1.
            Assert.Equal(1, alien.scared);
            TestGame.Play("wait 1.5");

            // From 2.5 units away, the alien must end more than 3.5 units off, at least 1 unit
            // farther than it started.
            Assert.True(Vector3.Distance(player.transform.position, alien.transform.position) > 3.5f);
        }

        [Fact]
        public void J58_AnAlienEscapesItsRoomWhenTheRoomIsOpened()
        {
            StartSoloMatch();
            ModuleDoor door = room.spaceshipDoors.First(d => d.ConnectedRooms.Length == 2);
            ShipRoom next = door.ConnectedRooms.First(r => r != room);
            var alien = SpawnAlien(next.centeredPosition);
            // Set directly rather than earned in play.
            alien.encouraged = true;
            TestGame.Play("wait 2");
            // The neighbouring room is still fogged while closed.
            Assert.True(next.fogofWar.fogofWarActive);

            // Opens the door through its activation RPC on behalf of player 0.
            door.photonView.RPC("ActivateModule", RpcTarget.AllViaServer, player.photonView.ViewID);
            TestGame.Play("wait 0.5");
            // The escaping alien moves at speed 4.
            Assert.Equal(4f, alien.Agent.speed);
            TestGame.Play("wait 5");

            // After 5 s it has crossed into the player's room.
            Assert.Same(room, alien.GetCurrentRoom());
        }

        [Fact]
        public void J53_J54_After600sAnAlienIsEnclosedInAFlyingEggAndHatchesMutated()
        {
            // Passes the SeaOfAliens4 achievement to the match.
            StartSoloMatch("SeaOfAliens4");
            var alien = SpawnAlien(room.centeredPosition);
            // Jumps the match clock straight to 600 s.
            LoopManager.Instance.matchTime = 600;
            // The timer runs 20 s, slower while the difficulty adjustment is below zero.
            for (int i = 0; i < 60 && !alien.insideEgg; i++)
                TestGame.Play("wait 1");
            // Half a second more for the egg to appear after the flag is set.
            TestGame.Play("wait 0.5");

            Assert.True(alien.insideEgg);
            Assert.False(alien.gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<EggCockroachFlying>());

            // Half the egg timer plus 2 s to hatch from the flying egg.
            TestGame.Play("wait " + (GameValues.Instance.GetEggSpawnTimer() / 2 + 2));

            Assert.False(alien.insideEgg);
            Assert.True(alien.gameObject.activeSelf);
            Assert.Equal(Cockroach.Mutations.Flying, alien.mutation);
        }

        [Fact]
        public void J59_AFlyingRoachHoversAndSpitsDirtAtThePlayer()
        {
            StartSoloMatch();
            var alien = SpawnAlien(Ahead(4));
            TestGame.Play("wait 0.5");
            // Mutates by RPC, passing the mutation as an int.
            alien.photonView.RPC("Mutate", RpcTarget.All, (int)Cockroach.Mutations.Flying);
            TestGame.Play("wait 8");

            // Layer 18 and a base offset of at least 1 are what the test checks for a hovering
            // roach.
            Assert.Equal(18, alien.gameObject.layer);
            Assert.True(alien.Agent.baseOffset >= 1f);
            // After 8 s, its spit has dirtied the player.
            Assert.True(player.playerStamina.currentDirtiness > 0);
        }

        [Fact]
        public void J61_AnAlienDies()
        {
            StartSoloMatch();
            var alien = SpawnAlien(room.centeredPosition);
            TestGame.Play("wait 1");
            // The room lists the alien before it dies.
            Assert.Contains(alien, room.enemies);

            alien.Die();
            TestGame.Play("wait 0.1");

            // Unity's equality treats the destroyed alien as null.
            Assert.True(alien == null);
            Assert.Empty(SpawnManager.Instance.Enemies);
            // Death removes the alien from both the spawn manager and the room.
            Assert.Empty(room.enemies);
        }

        [Fact]
        public void J64_AHardHitOfATrashBagLeavesDirt()
        {
            StartSoloMatch();
            // Instantiated through Photon directly and thrown at 3 units per second along x.
            var bag = PhotonNetwork.Instantiate("GrabObject_Trash", room.centeredPosition + new Vector3(2, 0, 2), Quaternion.identity);
            bag.GetComponent<Rigidbody>().velocity = new Vector3(3, 0, 0);
            TestGame.Play("wait 1");

            // One second for the hit to leave dirt.
            Assert.True(room.DirtPositions().Count > 0);
        }

        [Fact]
        public void J65_AWalkingAlienLeavesADirtTrail()
        {
            StartSoloMatch();
            // Starts 3 units off the centre on both axes, so the alien walks across the floor.
            var alien = SpawnAlien(room.centeredPosition + new Vector3(-3, 0, -3));
            TestGame.Play("wait 4");

            Assert.True(room.DirtPositions().Count > 0);
        }

        [Fact]
        public void J62_CleaningTheFloorDropsATrashBag()
        {
            StartSoloMatch();
            Dirt(DirtType.Alien, room.centeredPosition, 0.3f);
            TestGame.Play("wait 1");
            // A 0.3 splash leaves more dirty cells than cellsToTrashBags.
            Assert.True(room.DirtPositions().Count > GameValues.Instance.cellsToTrashBags);

            // Water painted over the same spot cleans it.
            Dirt(DirtType.Water, room.centeredPosition, 0.3f);
            TestGame.Play("wait 1");

            Assert.Empty(room.DirtPositions());
            // Cleaning that many cells leaves a trash bag behind.
            Assert.NotNull(GameObject.Find("GrabObject_Trash(Clone)"));
        }

        [Fact]
        public void J62_WaterOnACleanFloorChangesNothing()
        {
            StartSoloMatch();
            TakeFullBucket();
            // Three throws, each refilled with key 8 before UseItem, land water on a floor with no
            // dirt.
            for (int i = 0; i < 3; i++)
                TestGame.Play("key Alpha8", "press 0 UseItem", "wait 0.3");
            // Painted water on the clean floor as well.
            Dirt(DirtType.Water, room.centeredPosition, 0.5f);
            TestGame.Play("wait 1");

            Assert.Empty(room.DirtPositions());
            Assert.False(room.IsDirty);
            // With nothing cleaned, no trash bag appears.
            Assert.Null(GameObject.Find("GrabObject_Trash(Clone)"));
        }

        [Fact]
        public void J66_J67_AnUnpoweredEmptyRoomFogsOverAndGoesInactive()
        {
            StartSoloMatch();
            // The last listed room, with no battery in it.
            ShipRoom far = RoomManager.Instance.Rooms.Last();
            var alien = SpawnAlien(far.centeredPosition);
            TestGame.Play("wait 2");
            // The unpowered room is fully fogged while the player's room is not.
            Assert.True(far.fogofWar.fogofWarActive);
            Assert.Equal(FogMaskManager.States.Full, far.fogofWar.GetComponent<FogMaskManager>().state);
            Assert.False(room.fogofWar.fogofWarActive);

            // RoomDeactivateTime plus 1 s, long enough for the room to go inactive.
            TestGame.Play("wait " + ((float)GameValues.Instance.RoomDeactivateTime + 1));
            Assert.True(far.inactive);
            // The alien inside is deactivated along with the room.
            Assert.False(alien.gameObject.activeSelf);

            // An inactive room gathers dirt after TimeToSpawnDirtInactiveRoom.
            TestGame.Play("wait " + (float)GameValues.Instance.TimeToSpawnDirtInactiveRoom);
            Assert.True(far.IsDirty);
        }
    }
}
