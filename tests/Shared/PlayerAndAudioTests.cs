/*
 * Checks the players set up by the game and the audio components. Players get their characters and
 * resources path, and a holder gains an offset copy of a player's head prefab. Menu sound messages
 * start only their matching player. An unparented sound detaches, outlives its destroyed parent,
 * and is gone once its event length has passed.
 */
using System.Collections.Generic;
using audio;
using FMOD.Studio;
using player;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    public class PlayerAndAudioTests : SharedScene
    {
        [Fact]
        public void PlayersGetTheirCharacterAndTheirOwnObject()
        {
            GameObject head = Host.NewPrefab("Player/Joel/Head");
            head.AddComponent<HeadTag>();
            GameObject holder = new GameObject("Holder");
            // The holder stays inactive while its fields are set, so the component only starts
            // once playerIndex 2 and its offsets are in place.
            holder.SetActive(false);
            AddComponent<AddGameObjectForPlayerIndex>(holder, "playerIndex", 2, "gameObjectName", "Head",
                "offsetsPerPlayer", new[] { Vector3.zero, Vector3.zero, new Vector3(0f, 3f, 0f) });
            holder.SetActive(true);

            Frames(1);

            Assert.Equal(new[] { "Ashe", "Shinji", "Joel", "Nubia" }, new List<PlayerProfile>(game.CurrentPlayers).ConvertAll(p => p.CharacterName));
            Assert.Equal("Player/Shinji", game.CurrentPlayers[1].ResourcesPath);
            Assert.True(game.CurrentPlayers[1].IsMasculine);
            // Five characters are loaded, one more than the four current players.
            Assert.Equal(5, CharacterDataLoader.LoadedCharacterData.Count);
            HeadTag added = holder.GetComponentInChildren<HeadTag>();
            Assert.NotNull(added);
            Assert.NotSame(head, added.gameObject);
            // The offset used is entry 2 of offsetsPerPlayer, matching playerIndex 2.
            Assert.Equal(new Vector3(0f, 3f, 0f), added.transform.localPosition);
        }

        [Fact]
        public void AMenuMessagePlaysItsSoundAndUnparentedAudioOutlivesItsParent()
        {
            AudioPlayer select = AddComponent<AudioPlayer>(new GameObject("Select"), "audioEventPath", "event:/Menu/Select");
            AudioPlayer back = AddComponent<AudioPlayer>(new GameObject("Back"), "audioEventPath", "event:/Menu/Back");
            AddComponent<MenuSFXMessageReceiver>(new GameObject("SFX"), "myAudioList", new List<MenuSFXMessageReceiver.ExpectedMessageAndAudio>
            {
                new MenuSFXMessageReceiver.ExpectedMessageAndAudio { message = "Select", audioPlayer = select },
                new MenuSFXMessageReceiver.ExpectedMessageAndAudio { message = "Back", audioPlayer = back }
            });
            // Gives the whoosh event a length of 500, which the 30 frames of 0.02 s at the end
            // outlast.
            HostEvents.SetLength("event:/T3/Whoosh", 500);
            GameObject parent = new GameObject("Parent");
            GameObject whooshObject = new GameObject("Whoosh");
            whooshObject.transform.SetParent(parent.transform);
            UnparentedAudioOnPlay whoosh = AddComponent<UnparentedAudioOnPlay>(whooshObject, "audioEventPath", "event:/T3/Whoosh");
            Frames(1);

            // The message is lowercase, yet Select still plays, so matching it to the list ignores
            // case.
            game.Messenger.SendMessage("select");
            whoosh.Play();
            // The parent is destroyed in the same frame the whoosh starts.
            Object.Destroy(parent);
            Frames(1);

            Assert.True(select.IsPlaying);
            Assert.False(back.IsPlaying);
            Assert.True(whoosh != null && whoosh.IsPlaying);
            Assert.Null(whoosh.transform.parent);
            Frames(30, 0.02f);
            Assert.True(whoosh == null);
        }
    }
}
