/*
 * Gives each log its own copy of its material and texture and paints a white target line across it
 * at a position taken from the spawner container. When a hand hits it, it splits the log into two
 * clones whose scales and textures match the two sides of the cut. It also scores the hit by its
 * distance from the line.
 */
using UnityEngine;
using System.Collections.Generic;
using shared;
using core;
using static ui.TextPopOutThenFade;

namespace minigame.Lumbersmack
{
public class LumbersmackLog : MonoBehaviour
{
    private const float linePositionScoringTolerance_c = 0.1f;

    private Renderer myRenderer;
    private Material logMaterialCloned;

    public Vector3 linePosition { get; private set; }

    public void Start()
    {
        myRenderer = GetComponent<Renderer>();

        var originalMat = myRenderer.material;
        // The material and texture are cloned so that painting the line changes only this log and
        // not the shared asset.
        logMaterialCloned = UnityEngine.Object.Instantiate(originalMat);
        logMaterialCloned.mainTexture = UnityEngine.Object.Instantiate(originalMat.mainTexture);
        myRenderer.material = logMaterialCloned;

        PlaceTargetLine();
    }

    private void PlaceTargetLine()
    {
        var normalizedLinePositionOnLog = LumbersmackLogSpawnerContainer.Current.GetNormalizedLinePosition();
        // This is the line's x offset from the log's centre, with normalized 0 at the +x edge. For
        // a log 4 wide, 0.1 gives +1.6 and 0.9 gives -1.6.
        linePosition = new Vector3(myRenderer.bounds.extents.x - (normalizedLinePositionOnLog * myRenderer.bounds.size.x), 0f, 0f);

        var lineColor = new Color32(255, 255, 255, 255);
        var texture = logMaterialCloned.mainTexture as Texture2D;
        var logTexture = texture.GetPixels32();
        // The log's length runs along the texture's rows. With a height of 256 and 0.5, the middle
        // row is 128, and rows 126–129 are painted white.
        var scaledLinePosition = (int)(normalizedLinePositionOnLog * texture.height);
        for (int i = (scaledLinePosition - 2) * texture.width; i < (scaledLinePosition + 2) * texture.width; i++)
        {
            logTexture[i] = lineColor;
        }

        texture.SetPixels32(logTexture);
        texture.Apply();
    }

    public bool OnCollisionWithHand(float handPositionX)
    {
        int width = myRenderer.material.mainTexture.width;
        int height = myRenderer.material.mainTexture.height;
        // This counts the texture rows from the log's +x edge to the hand. With max.x 2, size 4
        // and the hand at 0.5, 1.5 / 4 × 256 gives 96.
        int leftToSplitLog = (int)(((myRenderer.bounds.max.x - handPositionX) / myRenderer.bounds.size.x) * height);
        // A cut within 3 rows of either end is refused, so both halves get real rows of texture.
        if (Mathf.Abs(leftToSplitLog - height) < 3 || Mathf.Abs(leftToSplitLog - height) > height - 3) return false;

        Bounds bound = this.gameObject.GetComponent<Renderer>().bounds;
        // This equals (hand - min.x) / size, the share of the log on the -x side. With the numbers
        // above, it is 2.5 / 4 = 0.625.
        var logSegmentProportion = (bound.size.x - (bound.center.x + bound.extents.x - handPositionX)) / bound.size.x;

        var leftSide = SpawnLogSegment(logSegmentProportion, true);
        var rightSide = SpawnLogSegment(1f - logSegmentProportion, false);

        gameObject.SetActive(false);

        // The -x half takes the rows above the cut and the +x half takes rows 0 up to the cut,
        // which matches the row direction used when painting the line.
        var leftTexture = new Texture2D(width, height - leftToSplitLog);
        var rightTexture = new Texture2D(width, leftToSplitLog);
        var oldTexture = new List<Color32>((logMaterialCloned.mainTexture as Texture2D).GetPixels32());

        leftTexture.SetPixels32(oldTexture.GetRange(leftToSplitLog * width, oldTexture.Count - (leftToSplitLog * width)).ToArray());
        rightTexture.SetPixels32(oldTexture.GetRange(0, leftToSplitLog * width).ToArray());

        leftTexture.Apply();
        rightTexture.Apply();

        leftSide.GetComponent<Renderer>().material.mainTexture = leftTexture;
        rightSide.GetComponent<Renderer>().material.mainTexture = rightTexture;

        Destroy(leftSide.GetComponent<CollisionProxy>());
        Destroy(rightSide.GetComponent<CollisionProxy>());

        return true;
    }

    /// <summary>
    /// Clones this log under the same parent and removes the clone's LumbersmackLog, so a half
    /// cannot be split again.
    /// </summary>
    private GameObject SpawnLogSegment(float logSegmentProportion, bool isLeft)
    {
        Bounds bound = this.gameObject.GetComponent<Renderer>().bounds;
        var logSegment = ResourceLoader.Clone(this.gameObject, transform.parent);
        var logSegmentRigidbody = logSegment.GetComponent<Rigidbody>();
        
        Destroy(logSegment.GetComponent<LumbersmackLog>());

        // The half's centre moves (1 - proportion) × extents toward its side. With extents 2 and
        // the cut at 0.625, the -x half moves -0.75 and the +x half moves +1.25.
        logSegment.transform.position = transform.position.AddTo((isLeft ? -1 : 1) * ((1f - logSegmentProportion) * bound.extents.x), 0f, 0f);
        logSegment.transform.rotation = this.transform.rotation;
        // The log's length runs along its local y axis, so only y is scaled by the share.
        logSegment.transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * logSegmentProportion, transform.localScale.z);
        // Each half keeps a quarter of the log's horizontal speed, loses its vertical speed, and
        // gets a random spin.
        logSegmentRigidbody.velocity = new Vector3(GetComponent<Rigidbody>().velocity.x * 0.25f, 0f);
        logSegmentRigidbody.AddTorque(new Vector3(core.Random.Range(-4f, 4f), 0, core.Random.Range(-1f, 1f)), ForceMode.VelocityChange);

        return logSegment;
    }

    public int DisplayScoreFor(Vector3 handPosition)
    {
        // The distance from the line is measured in 0.1-unit steps. Past 7 steps, every extra step
        // counts half, so a raw 11 becomes 9 and scores 1. A raw 3.5 scores 7, and a raw 13 or
        // more scores 0.
        var xDistFromCenter = Mathf.Abs(transform.position.x + linePosition.x - handPosition.x) / linePositionScoringTolerance_c;
        if (xDistFromCenter > 7f) xDistFromCenter -= (xDistFromCenter - 7f) / 2f;
        var score = Mathf.Max(0, 10 - (int)xDistFromCenter);

        // The pop-up number fades from white at 0 to yellow at 10.
        var colorer = new Factory.ColorNumberWithinRange(score, 0, 10, Color.white, Color.yellow);
        var drag = new Factory.ApplyDrag(2f);

        Factory.Create(null, new Vector3(handPosition.x, handPosition.y, transform.position.z - 2f), Vector3.right * 3f, 1.3f, score.ToString()
        , colorer, drag);

        return score;
    }
}
}
