/*
 * Fills one row of an end-of-board summary: a location's icon and, for each player, how often that
 * player visited it. Counts come from one name-to-count dictionary per player, in argument order.
 * An unknown location name logs a warning and leaves the row unfilled.
 */
using System.Collections.Generic;
using UnityEngine;
using shared;
using core;
using ui;

namespace board {
  public class BoardEndVisitedLocationEntry : MonoBehaviour {
    [SerializeField]
    private UnityEngine.UI.RawImage iconOutput;
    [SerializeField, Tooltip("In player order.")]
    private TextPlus[] countOutput;


    public BoardEndVisitedLocationEntry() {
    }


    public void Initialize(string locationName,
                           params Dictionary<string, int>[] countsOfEachPlayersVisitedLocations) {
      LocationData locationData = LocationData.GetLocation(locationName);
      if (locationData == null) {
        core.Logger.Warning("Couldn't load " + locationName);
        return;
      }

      iconOutput.texture = ResourceLoader.Get<Texture2D>(locationData.IconResourcesPath, true);
      for (int i = 0; i < countsOfEachPlayersVisitedLocations.Length; i++) {
        // A count of 7 shows as "07", and a player with no entry for this location shows "00".
        countOutput[i].text = (countsOfEachPlayersVisitedLocations[i].ContainsKey(locationName)) ?
                              countsOfEachPlayersVisitedLocations[i][locationName].ToString("00") :
                              "00";
      }
    }

  }

}
