/*
 * Lays out a row of SpaceNormal spaces along quadratic Bezier curves from this space to other
 * spaces, and runs in the editor because of ExecuteInEditMode. Each Bezier holds a control point
 * and an endpoint, and DirtyBezier rebuilds its spaces whenever Point1 is set and on every Update.
 * A rebuild destroys the old spaces, measures the curve, places new spaces at even arc spacing,
 * then turns, recolors and chains them. It also relinks this space and the endpoint to the ends of
 * the chain. Initialize must supply the board before any rebuild, since new spaces are parented
 * under its SpacesContainer.
 */
using System.Collections.Generic;
using shared;
using UnityEngine;
using System.Linq;

namespace board
{
    [ExecuteInEditMode]
    public class SpaceLocationEditor : SpaceLocation
    {
        private Board myBoard;
        public List<Bezier> myBeziers = new List<Bezier>();

        /// <summary>
        /// One curve from its owning space to endpoint, with Point1 as the control point;
        /// spacesAlong holds the spaces from the last rebuild, ordered from start to end.
        /// </summary>
        public class Bezier
        {
            public SpaceLocationEditor mySpace;
            private Vector3 point1 = new Vector3();
            public SpaceLocation endpoint;
            public Quaternion rot1;
            public List<SpaceNormal> spacesAlong = new List<SpaceNormal>();
            public Bezier(SpaceLocationEditor mySpace) { this.mySpace = mySpace; }
            public Vector3 Point1
            {
                get { return point1; }

                // Setting the control point rebuilds this curve's spaces at once, so the owning
                // editor needs its board first.
                set
                {
                    point1 = value;
                    mySpace.DirtyBezier(this);
                }
            }

        }

        public void Initialize(Board myBoard)
        {
            this.myBoard = myBoard;
        }

        public void Start()
        {
            locationData = LocationData.GetLocation(locationName);
            locationDisplay.Initialize(LocationData.GetLocation(locationName));
        }

        public void Update()
        {
            for (int i = 0; i < myBeziers.Count; i++)
            {
                DirtyBezier(myBeziers[i]);
            }
        }

        private void DirtyBezier(Bezier bezier)
        {
            // Old spaces are destroyed immediately rather than at frame end, so Unity already
            // treats references to them as null when the neighbor pruning below runs.
            for (int i = bezier.spacesAlong.Count - 1; i >= 0; i--)
            {
                DestroyImmediate(bezier.spacesAlong[i].gameObject);
            }
            bezier.spacesAlong.Clear();
            // Estimates arc length as the sum of chord lengths between points sampled at t steps
            // of 0.1.
            float total = 0;
            Vector3 last = bezier.mySpace.transform.position;
            for (double t = 0.0; t <= 1.0; t += 0.1)
            {
                var S = BezierPoint(bezier.mySpace.transform.position, bezier.Point1, bezier.endpoint.transform.position, (float) t);
                total += (S - last).magnitude;
                last = S;
            }
            // One space per 3 units of length, e.g. a length of 10 gives 3 spaces. A curve shorter
            // than 3 gives 0, so spaceDistance spans the whole curve and no spaces are placed.
            int spacesCount = (int) (total / 3);
            var newSpaces = new List<SpaceNormal>();

            // Spaces split the curve into spacesCount + 1 equal gaps, e.g. a length of 10 gives 3
            // spaces 2.5 apart.
            float spaceDistance = total / (spacesCount + 1f);
            float distanceTraveled = 0;
            last = bezier.mySpace.transform.position;
            // Walks the curve in total * 5 small steps (50 for a length of 10) at t = (k + 1) /
            // (rounds + 1). Each time the distance walked passes spaceDistance it drops a space
            // and carries the remainder, which keeps the spacing even.
            int rounds = (int) (total * 5);
            for (int spaceInd1 = 0; spaceInd1 < rounds; spaceInd1++)
            {
                var S = BezierPoint(bezier.mySpace.transform.position, bezier.Point1, bezier.endpoint.transform.position, (spaceInd1 + 1f) / (rounds + 1f));
                distanceTraveled += (S - last).magnitude;
                if (distanceTraveled > spaceDistance)
                {
                    distanceTraveled -= spaceDistance;
                    GameObject asset = ResourceLoader.Instantiate("Board/SpaceNormal", false, this.myBoard.SpacesContainer.transform, S, null, null);
                    var newSpace = asset.GetComponent<SpaceNormal>();
                    newSpaces.Add(newSpace);
                }

                last = S;
            }

            // Each new space's hue is blended from this space's color to the endpoint's by its
            // place in the row, keeping its own saturation and value; with 3 spaces the weights
            // are 0.25, 0.5 and 0.75.
            float h, s, v, h2, s2, v2, endH, endS, endV;
            Color.RGBToHSV(this.SpaceColor, out h2, out s2, out v2);
            Color.RGBToHSV(bezier.endpoint.SpaceColor, out endH, out endS, out endV);
            for (int spaceInd2 = 0; spaceInd2 < newSpaces.Count; spaceInd2++)
            {
                // Faces each space along the line from its previous neighbor to its next, using
                // the curve's start and end spaces at the ends, then turns it 90 degrees about the
                // up axis.
                var rot3 = Quaternion.LookRotation(
                    ((spaceInd2 < newSpaces.Count - 1 ? newSpaces[spaceInd2 + 1].transform.position : bezier.endpoint.transform.position)
                     - (spaceInd2 > 0 ? newSpaces[spaceInd2 - 1].transform.position : bezier.mySpace.transform.position)),
                    Vector3.up);
                rot3 *= Quaternion.AngleAxis(90f, Vector3.up);
                newSpaces[spaceInd2].transform.rotation = rot3;
                // Overwritten per space, so after the loop it holds the last space's rotation.
                bezier.rot1 = rot3;
                var space = newSpaces[spaceInd2];
                {
                    SpaceBase dependency1;
                    if (spaceInd2 > 0) dependency1 = newSpaces[spaceInd2 - 1];
                    else dependency1 = bezier.mySpace;
                    // Each space gets two links, back toward the start and forward toward the
                    // endpoint, and is initialized with its index in the row.
                    var neighborSpace = SpaceLocationEditor.GetNeighborInfo(space, dependency1);
                    var space2 = newSpaces[spaceInd2];
                    SpaceBase dependency2;
                    if (spaceInd2 < newSpaces.Count - 1) dependency2 = newSpaces[spaceInd2 + 1];
                    else dependency2 = bezier.endpoint;
                    var neighborSpace2 = SpaceLocationEditor.GetNeighborInfo(space2, dependency2);
                    var color = newSpaces[spaceInd2].GetComponentInChildren<ColorMaterialByRGB>();
                    Color.RGBToHSV(color.redOrBaseColor, out h, out s, out v);
                    var percentage = (spaceInd2 + 1) / (newSpaces.Count + 1f);
                    var newHue = Mathf.Lerp(h2, endH, percentage);
                    color.redOrBaseColor = Color.HSVToRGB(newHue, s, v);
                    newSpaces[spaceInd2].Initialize(this.myBoard, spaceInd2, new SpaceBase.NeighborSpace[2]
                    {
                        neighborSpace,
                        neighborSpace2
                    });
                }
                bezier.spacesAlong.Add(newSpaces[spaceInd2]);
            }

            // Drops links whose neighbor is now null, such as those to the spaces destroyed above,
            // removing by descending index so earlier removals don't shift later ones.
            var list = new List<int>(this.neighborSpaces.Where(n => n.neighbor == null).Select(n => this.neighborSpaces.IndexOf(n)));
            for (int i = list.Count - 1; i >= 0; i--)
            {
                this.neighborSpaces.RemoveAt(list[i]);
            }
            list = new List<int>(bezier.endpoint.NeighborSpaces.Where(n => n.neighbor == null).Select(n => bezier.endpoint.NeighborSpaces.IndexOf(n)));
            for (int i = list.Count - 1; i >= 0; i--)
            {
                bezier.endpoint.NeighborSpaces.RemoveAt(list[i]);
            }
            // With no spaces placed, neither end gets a new link.
            if (newSpaces.Count > 0)
            {
                this.neighborSpaces.Add(SpaceLocationEditor.GetNeighborInfo(this, newSpaces[0]));
                bezier.endpoint.NeighborSpaces.Add(SpaceLocationEditor.GetNeighborInfo(bezier.endpoint, newSpaces[newSpaces.Count - 1]));
            }
        }
        /// <summary>
        /// Quadratic Bezier; for t = 0.5 it gives 0.25 p0 + 0.5 p1 + 0.25 p2.
        /// </summary>
        private Vector3 BezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            return Mathf.Pow(1 - t, 2) * p0 + 2 * t * (1 - t) * p1 + Mathf.Pow(t, 2) * p2;
        }

        /// <summary>
        /// The link holds only the neighbor; current is not used.
        /// </summary>
        public static SpaceBase.NeighborSpace GetNeighborInfo(SpaceBase current, SpaceBase neighbor)
        {
            return new SpaceBase.NeighborSpace
            {
                neighbor = neighbor
            };
        }
    }
}
