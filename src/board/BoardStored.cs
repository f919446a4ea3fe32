/*
 * Holds a board layout read from YAML data and builds it in the scene. Instantiate runs in passes.
 * First it creates one prefab per stored space, chosen by space type and named after the space.
 * Next it links each space to its neighbors by name and applies type-specific setup. Then it
 * places the location name labels, and finally it records excluded monsters and applies stored
 * monster changes. A missing neighbor name makes First throw, and a duplicate name resolves to the
 * earliest space.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using core;
using core.yaml;
using shared;
using board.monster;

namespace board {

  public class BoardStored {

    public BoardStored() {
    }

    public string Name { get; set; }
    public string BackgroundImage { get; set; }
    public List<BoardStoredSpace> Spaces { get; set; }
    public List<LocationName> LocationNames { get; set; }
    public List<string> MonstersExcluded { get; set; }
    public List<MonsterToModify> MonstersModified { get; set; }

    public class BoardStoredSpace {

      public BoardStoredSpace() {
      }

      public string Name { get; set; }
      public int Index { get; set; }
      public BoardStoredSpaceType Type { get; set; }
      public string LocationName { get; set; }
      public bool ShouldFlipMiniDisplay { get; set; }
      public core.yaml.Vector3 Position { get; set; }
      /// <summary>
      /// Rotation holds Euler angles in degrees, converted with Quaternion.Euler when the space is
      /// spawned.
      /// </summary>
      public core.yaml.Vector3 Rotation { get; set; }
      /// <summary>
      /// This is the world position for a location's stats canvas, and the connector line's end
      /// point follows it.
      /// </summary>
      public core.yaml.Vector3 StatsDisplayPosition { get; set; }
      /// <summary>
      /// A hex color string, read only for Normal spaces.
      /// </summary>
      public string SpaceColor { get; set; }
      public List<Neighbor> Neighbors { get; set; }

      public class Neighbor {
        public Neighbor() {
        }

        public string NeighborName { get; set; }
        /// <summary>
        /// The angle and tolerance are copied directly into the space's neighbor entry.
        /// </summary>
        public float AngleToNeighbor { get; set; }
        public float AngleTolerance { get; set; }
      }
    }

    public class LocationName {
      public LocationName() {
      }

      public string Name { get; set; }
      public core.yaml.Vector3 Position { get; set; }
      public core.yaml.Vector3 Rotation { get; set; }
    }

    public enum BoardStoredSpaceType {
      Start,
      Location,
      Normal
    }

    public static void Instantiate(Board board, BoardStored boardStored, bool shouldShowStartSpace) {
      // Set the output texture
      board.GroundImageOutput.texture = ResourceLoader.Get<Texture>(
          boardStored.BackgroundImage, false);

      // This list is kept in the same order as Spaces so the second pass can match objects by
      // index i.
      List<GameObject> spaceGameObjects = new List<GameObject>();

      // First pass - Instantiate stuff.
      for (int i = 0; i < boardStored.Spaces.Count; i++) {
        // Location and Start spaces get their own prefabs, and any other type uses the normal
        // space prefab.
        GameObject spaceObj = ResourceLoader.Instantiate(
            (boardStored.Spaces[i].Type == BoardStored.BoardStoredSpaceType.Location) ? "Board/SpaceLocation" :
            (boardStored.Spaces[i].Type == BoardStored.BoardStoredSpaceType.Start) ? "Board/SpaceStart" :
             "Board/SpaceNormal",
            true, board.SpacesContainer.transform,
            position: boardStored.Spaces[i].Position.ToVec3(),
            rotation: Quaternion.Euler(boardStored.Spaces[i].Rotation.ToVec3())
        );

        // Neighbor lookups in the second pass match on this object name.
        spaceObj.name = boardStored.Spaces[i].Name;
        spaceGameObjects.Add(spaceObj);
      }

      // Second pass - Give stuff the proper IDs
      for (int i = 0; i < boardStored.Spaces.Count; i++) {
        // Every object is created before any is set up, so a neighbor can refer to a space that
        // appears later in the list.
        SpaceBase spaceToSetup = spaceGameObjects[i].GetComponentOrThrow<SpaceBase>();

        List<SpaceBase.NeighborSpace> neighbors = new List<SpaceBase.NeighborSpace>();
        for (int j = 0; j < boardStored.Spaces[i].Neighbors.Count; j++) {
          SpaceBase.NeighborSpace neighborSpace = new SpaceBase.NeighborSpace();
          neighborSpace.neighbor = spaceGameObjects.Where(s => s.name.Equals(boardStored.Spaces[i].Neighbors[j].NeighborName)).First().GetComponentOrThrow<SpaceBase>();
          neighborSpace.angleToNeighbor = boardStored.Spaces[i].Neighbors[j].AngleToNeighbor;
          neighborSpace.angleTolerance = boardStored.Spaces[i].Neighbors[j].AngleTolerance;
          neighbors.Add(neighborSpace);
        }

        // The space's index comes from the stored Index, not from its position in the list.
        spaceToSetup.Initialize(board, boardStored.Spaces[i].Index, neighbors.ToArray());

        if (boardStored.Spaces[i].Type == BoardStored.BoardStoredSpaceType.Location) {
          (spaceToSetup as SpaceLocation).LocationName = boardStored.Spaces[i].LocationName;
          // The canvas is moved first, and the line's second point is then set from the canvas's
          // new local position.
          Transform statsDisplayTransform = spaceToSetup.GetComponentInChildren<Canvas>().transform;
          statsDisplayTransform.position = boardStored.Spaces[i].StatsDisplayPosition.ToVec3();
          spaceToSetup.GetComponentInChildren<LineRenderer>().SetPosition(1, statsDisplayTransform.localPosition);
          (spaceToSetup as SpaceLocation).ShouldFlipMiniDisplay = boardStored.Spaces[i].ShouldFlipMiniDisplay;
        }else if (boardStored.Spaces[i].Type == BoardStored.BoardStoredSpaceType.Normal) {
          ColorMaterialByRGB spaceSpriteColor = spaceToSetup.GetComponentInChildren<ColorMaterialByRGB>();
          spaceSpriteColor.redOrBaseColor = ColorExtensions.GetFromHex(boardStored.Spaces[i].SpaceColor);
          // The green slot gets a shade derived from the base color with a factor of two thirds.
          spaceSpriteColor.greenColor = ((Color32)spaceSpriteColor.redOrBaseColor).MultiplyBy(0.6666667f);
        }else{
          // The remaining type is Start. It is either shown as a location named StartSpace with a
          // line toward each neighbor, or deactivated.
          if (shouldShowStartSpace) {
            (spaceToSetup as SpaceLocation).LocationName = "StartSpace";

            LineRenderer[] router = spaceToSetup.GetComponentsInChildren<LineRenderer>();

            int j = 0;
            // Line renderers are paired with neighbors in order, and each draws from just below
            // the start space along the offset to its neighbor. With 3 renderers and 2 neighbors,
            // the third renderer is disabled.
            for (; j < router.Length && j < boardStored.Spaces[i].Neighbors.Count; j++) {
              SpaceBase neighbor = spaceGameObjects.Where(s => s.name.Equals(boardStored.Spaces[i].Neighbors[j].NeighborName)).First().GetComponent<SpaceBase>();
              router[j].SetPosition(0, spaceToSetup.transform.position.AddTo(y: -0.25f));
              router[j].SetPosition(1, spaceToSetup.transform.position.AddTo(y: -0.25f) + (neighbor.transform.position - spaceGameObjects[i].transform.position));
            }
            for (; j < router.Length; j++) {
              router[j].enabled = false;
            }
          } else {
            // A hidden start space still has its neighbors and index set up; only its object is
            // deactivated.
            spaceGameObjects[i].SetActive(false);
          }
        }
      }
      // Third pass - Instantiate Location Name Texts
      if (boardStored.LocationNames == null || boardStored.LocationNames.Count == 0) {
        core.Logger.Error("This board doesn't have board name outputs defined. Did you forget to add LocationNames to the yaml file?");
      }
      for (int i = 0; i < boardStored.LocationNames.Count; i++) {
        // Labels are created with no parent, at the stored world position and rotation.
        GameObject locationNameText = ResourceLoader.Instantiate(
            "Board/Location/ground/LocationNameCanvas_",
            false,
            null,
            boardStored.LocationNames[i].Position.ToVec3(),
            Quaternion.Euler(boardStored.LocationNames[i].Rotation.ToVec3())
        );
        locationNameText.GetComponentInChildren<UnityEngine.UI.Text>().text = boardStored.LocationNames[i].Name;
        // The label is named after the prefab without its clone suffix, plus the location name, so
        // a location X gives LocationNameCanvas_X.
        locationNameText.name = locationNameText.name.Replace("(Clone)", string.Empty) + boardStored.LocationNames[i].Name;
      }

      // The exclusion list is replaced on every build, so a board that lists none ends with an
      // empty list.
      board.MonstersExcluded = new List<string>();
      if (boardStored.MonstersExcluded != null && boardStored.MonstersExcluded.Count > 0) {
        board.MonstersExcluded.AddRange(boardStored.MonstersExcluded);
      }

      if (boardStored.MonstersModified != null && boardStored.MonstersModified.Count > 0) {
        // Monster changes are applied through MonsterData's static method rather than stored on
        // the board.
        MonsterData.ModifyMonsterData(boardStored.MonstersModified);
      }
    }

    public static void CreateFile(Board board, string name) {
      // Outside the editor, this only logs an error and writes nothing.
      core.Logger.Error("Shouldn't be able to output a board when not in the editor...");
    }

    public class MonsterToModify {
      public MonsterToModify() {
      }

      /// <summary>
      /// These values are handed to MonsterData.ModifyMonsterData for the monster with this Name.
      /// </summary>
      public string Name { get; set; }
      public List<string> TypesToScore { get; set; }
      public int BaseHappiness { get; set; }
    }
  }

}
