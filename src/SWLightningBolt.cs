/*
 * Draws one pooled lightning bolt as two line renderers along a jagged path between two points: a
 * 3-wide line in the given color on the bolt object, and a 1-wide white copy on its first child,
 * offset by (2, -2, 2). The constructor hides both renderers and gives each 12 vertices.
 * CreateBolt lays out the path and restarts the fade. Update is then called once per frame: alpha
 * rises linearly over 0.15 s, falls on an ease-in curve over 0.6 s, and then the bolt reports that
 * it can be recycled so its owner calls RecycleBolt to hide it.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using UnityEngine;

public class SwLightningBolt : LgObject
{
	private const int VERTEX_COUNT = 12;
	public const float ARC_HEIGHT = 50f;
	private const float Z_POS = 15f;
	private const float DUP_BOLT_OFFSET_X = 2f;
	private const float DUP_BOLT_OFFSET_Y = -2f;
	private const float DUP_BOLT_OFFSET_Z = 2f;
	private const float X_VARIANCE = 20f;
	private const float Y_VARIANCE = 20f;
	private const float BOLT_FADE_IN = 0.15f;
	private const float BOLT_FADE_OUT = 0.6f;
	private const float LIFETIME = 0.75f;

	private GameObject		boltObject;			/* lightning bolt game object. */
	private GameObject		dupObject;			/* duplicate object to create lightning bolt texture. */
	private LineRenderer 	renderer;			/* reference to its line renderer. */
	private LineRenderer	dupRenderer;		/* reference to its duplicate object line renderer. */
	private Color			boltColor;			/* when fading, uses this to calculate fading color. */
	private int				phase;				/* FSM phase. */
	private float			phaseTime;			/* current phase time. */
	public bool				readyForRecycle;	/* bolt has faded out and bolt can be recycled. */

	private Vector2			originPoint;		/* starting position of bolt. */
	private Vector2			strikePoint;		/* end point of bolt. */
	private Vector2[]		strikeSegments;		/* array of vector2 that represents segments of the bolt. */

	public SwLightningBolt(GameObject myObject): base("LightningBolt")
	{
		boltObject = myObject;
		// The bolt object must already have a child with a LineRenderer; the white copy is drawn
		// from that child.
		dupObject = boltObject.transform.GetChild(0).gameObject;

		renderer = myObject.GetComponent<LineRenderer>();
		dupRenderer = dupObject.GetComponent<LineRenderer>();
		renderer.enabled = false;
		dupRenderer.enabled = false;

		renderer.SetWidth(3.0f, 3.0f);
		dupRenderer.SetWidth(1.0f, 1.0f);

		renderer.SetVertexCount(VERTEX_COUNT);
		dupRenderer.SetVertexCount(VERTEX_COUNT);

		strikeSegments = new Vector2[VERTEX_COUNT];
	}

	public void CreateBolt(Vector2 startPos, Vector2 endPos, Color color, float arcHeight)
	{
		boltColor = color;
		// The line starts fully transparent, and Update rebuilds its alpha every frame from
		// boltColor, so a new bolt fades in instead of appearing at full strength.
		color = new Color(color.r, color.g, color.b, 0f);

		renderer.SetColors(color, color);
		dupRenderer.SetColors(Color.white, Color.white);

		for (int i = 0; i < VERTEX_COUNT; ++i) {
			// This spreads the 12 vertices evenly from start to end, e.g. i = 0 gives 0, i = 5
			// gives 5/11 ≈ 0.45, i = 11 gives 1.
			float lerpVal = i / (float)(VERTEX_COUNT-1);
			Vector2 segmentPoint = LgMath.InterpOnType(InterpType.Linear, startPos, endPos, lerpVal);

			Vector2 offsetPos = Vector2.zero;
			// The first and last vertices get no jitter, so the bolt starts and lands exactly on
			// the given points.
			if (i != 0 && i != VERTEX_COUNT-1) {
				// The ease input is doubled, so inner vertices take values from 2/11 to 20/11. The
				// call passes false as its last argument. An arcHeight of 0 leaves only the ±20
				// random jitter on each axis.
				float arcLerpVal = LgMath.InterpOnType(InterpType.EaseOutQuad, 0f, arcHeight, lerpVal * 2, false);
				offsetPos = new Vector2(LgBaseClass.RandomFloat(-X_VARIANCE, X_VARIANCE), LgBaseClass.RandomFloat(-Y_VARIANCE, Y_VARIANCE) + arcLerpVal);
			}
			strikeSegments[i] = segmentPoint + offsetPos;

			renderer.SetPosition(i, new Vector3(strikeSegments[i].x, strikeSegments[i].y, Z_POS));
			dupRenderer.SetPosition(i, new Vector3(strikeSegments[i].x + DUP_BOLT_OFFSET_X, strikeSegments[i].y + DUP_BOLT_OFFSET_Y, Z_POS+DUP_BOLT_OFFSET_Z));
		}
		renderer.enabled = true;
		dupRenderer.enabled = true;

		// These resets let a reused pooled bolt replay its fade from the start.
		phase = 0;
		phaseTime = 0f;
		readyForRecycle = false;
	}

	public void RecycleBolt()
	{
		renderer.enabled = false;
		dupRenderer.enabled = false;
	}

	public bool Update(float deltaTime)
	{
		phaseTime += deltaTime;
		float alphaVal = 1f;

		switch (phase) {
			case 0:
				// Alpha is the fraction of the 0.15 s fade-in that has passed, e.g. 0.075 s gives
				// 0.5.
				alphaVal = LgMath.InterpOnType(InterpType.Linear, 0f, 1f, phaseTime / BOLT_FADE_IN);
				if (phaseTime > BOLT_FADE_IN) {
					// The leftover time carries into the next phase, so a long frame does not
					// shorten the fade-out.
					phaseTime -= BOLT_FADE_IN;
					++phase;
				}
				break;
			case 1:
				alphaVal = LgMath.InterpOnType(InterpType.EaseInQuad, 1f, 0f, phaseTime / BOLT_FADE_OUT);
				if (phaseTime > BOLT_FADE_OUT) {
					phaseTime -= BOLT_FADE_OUT;
					++phase;
				}
				break;
			// Phase 2 repeats on every call until CreateBolt resets the bolt.
			case 2:
				alphaVal = 0f;
				readyForRecycle = true;
				break;
		}

		Color color = new Color(boltColor.r, boltColor.g, boltColor.b, alphaVal);
		Color dupColor = new Color(1.0f, 1.0f, 1.0f, alphaVal);

		renderer.SetColors(color, color);
		dupRenderer.SetColors(dupColor, dupColor);

		return readyForRecycle;
	}
}
