/*
 * Moves one item along a conveyor belt, keeps its visual stages, and reacts to robot hits. The
 * whole component is driven by handler messages. AwakeHandler records the starting pose and the
 * Robofonics component, so it must run before UpdateHandler, Flatten or RespawnHandler. Each
 * UpdateHandler call advances a continuous trackingPosition and snaps the visible x into eased
 * steps between slots. When the item passes the belt's upper limit it respawns at the start. Child
 * renderers sorted by name act as stages. A perfect hit makes the item jump and advances its
 * stage, and a weak hit flattens it.
 */
using UnityEngine;

public class ItemMod : ItemBase
{
    /// <summary>
    /// Added to the starting x in AwakeHandler to seed trackingPosition.
    /// </summary>
    public const float positionOffset = -1.1f;
    /// <summary>
    /// Serves both as the initial upward velocity of a jump and as the properHit threshold that
    /// separates bad hits from good ones.
    /// </summary>
    private const float jumpForce = 0.2f;

    private Vector3 flatScale = new Vector3(1f, 0.3f, 0.5f);
    private bool flattened;
    public bool Flattened
    {
        get { return flattened; }
    }

    /// <summary>
    /// Subtracted from yVelocity once per UpdateHandler call; it is not scaled by dt.
    /// </summary>
    private float gravity = 0.098f;

    private Vector3 originalScale;
    private Vector3 originalPos;
    private Robofonics robofonics;
    private float trackingPosition;

    private bool jumping;
    private float yVelocity;
    private float yPosBeforeJump;

    private Renderer[] stages;
    private bool isBossLevel;

    private void Awake()
    {
        isBossLevel = Camera.main.GetComponent<BossLevelToss>().enabled;
        stages = GetComponentsInChildren<Renderer>();

        // Stage order is the ordinal order of the renderer names, and index 0 is the stage shown
        // first.
        System.Array.Sort(stages, (r1, r2) => string.Compare(r1.name, r2.name, System.StringComparison.Ordinal));

        ResetStages();

        // Captured once; every jump lands back on this height.
        yPosBeforeJump = transform.position.y;

        gameObject.layer = 10;
    }

    private void OnDestroy()
    {
        CancelInvoke();
    }

    private void ResetStages()
    {
        // With a single renderer, its enabled state is left as it is.
        if (stages.Length > 1)
        {
            for (int i = 0; i < stages.Length; i++)
            {
                if (i == 0)
                    stages[i].enabled = true;
                else
                    stages[i].enabled = false;
            }
        }
    }

    private void AwakeHandler()
    {
        originalPos = transform.position;
        originalScale = transform.localScale;

        robofonics = Camera.main.GetComponent<Robofonics>();

        trackingPosition = transform.position.x + positionOffset;
    }

    private void UpdateHandler(double dt)
    {
        // Advances by dt scaled by the global Robofonics.Speed.
        trackingPosition += (float)(dt * (Item.distanceBetweenItems / Item.beltDefaultSpeed) * 2 * Robofonics.Speed);

        if (trackingPosition > robofonics.itemLimits.y)
        {
            // Wraps by the belt length and keeps the overshoot, so spacing between items is
            // preserved.
            trackingPosition -= robofonics.itemLimits.y - robofonics.itemLimits.x;

            RespawnHandler();

            robofonics.SendMessage("ItemSpawnHandler", this, SendMessageOptions.DontRequireReceiver);
        }

        // Snaps to the start of the current slot; the int cast truncates toward zero. Example:
        // limits.x 0, spacing 2, trackingPosition 5.3 gives equalPosition 4 and difference 1.3.
        float equalPosition = ((int)((trackingPosition - robofonics.itemLimits.x) / Item.distanceBetweenItems)) * Item.distanceBetweenItems + robofonics.itemLimits.x;
        float difference = trackingPosition - equalPosition;

        // scaledDistance will go from -Pi/2..Pi/2 as the item moves from left to right
        float scaledDistance = difference * (Mathf.PI / Item.distanceBetweenItems) - Mathf.PI / 2;
        // Clamping twice and multiplying by 3 leaves the item at the slot start until
        // difference/spacing reaches 5/12, moves it over 5/12..7/12, then holds it at the next
        // slot. With difference 1.3 of 2 (0.65), it already sits at 6.
        scaledDistance *= 2;
        if (scaledDistance < -Mathf.PI / 2)
            scaledDistance = -Mathf.PI / 2;
        if (scaledDistance > Mathf.PI / 2)
            scaledDistance = Mathf.PI / 2;

        // Steepen and clamp back to -Pi/2..Pi/2
        scaledDistance = Mathf.Clamp(scaledDistance * 3, -Mathf.PI / 2, Mathf.PI / 2);

        // Sin to spread evenly (don't speed up near center)
        equalPosition += (Mathf.Sin(scaledDistance) + 1) / 2 * Item.distanceBetweenItems;

        // trackingPosition keeps advancing even when the belt is stopped; only the visible x is
        // frozen.
        if (robofonics.moveBelt)
            transform.position = new Vector3(equalPosition, transform.position.y, transform.position.z);

        if (jumping)
        {
            var newPos = transform.position + Vector3.up * yVelocity;

            // Simple per-call integration: it lands when the next step would reach the start
            // height, and clamps y to that height.
            if (newPos.y <= yPosBeforeJump)
            {
                newPos.y = yPosBeforeJump;
                jumping = false;
            }
            else
            {
                yVelocity -= gravity;
            }

            transform.position = newPos;
        }
    }

    public override bool ComparePosition(ItemBase itemBase)
    {
        // Throws InvalidCastException if given any other ItemBase subtype.
        var item = (ItemMod)itemBase;

        return Mathf.Approximately(trackingPosition, item.trackingPosition);
    }

    public override void RobotHit(Robot robot, float properHit)
    {
        // properHit above 0.8 is perfect, above jumpForce is good, and otherwise bad. Slot effects
        // fire only while the robot is out of its proper place.
        bool properHitCheck = properHit > jumpForce;

        if (!Robot.IsInProperPlace(robot.transform))
        {
            if (properHitCheck)
            {
                if (properHit > 0.8f)
                    robot.LastSlot.SendMessage("TriggerEffectPerfectHandler");
                else
                    robot.LastSlot.SendMessage("TriggerEffectGoodHandler");
            }
            else
            {
                robot.LastSlot.SendMessage("TriggerEffectBadHandler");
            }
        }

        // Good hits between 0.2 and 0.8 leave the item unchanged. Only perfect hits jump and
        // advance the stage, and bad hits flatten it unless the robot is broken.
        if (properHitCheck)
        {
            if (properHit > 0.8f)
            {
                // If the robot wasn't proper and is proper now, then trigger a good hit effect
                if (Robot.lastTouched == robot && !Robot.IsInProperPlace(robot.transform) && !isBossLevel)
                    robot.LastSlot.SendMessage("TriggerEffects", ParticleEffectType.ItemHitProper);

                Jump();
                NextStage();
            }
        }
        else if (!robot.IsBroken)
        {
            Flatten(robot.LastSlot);
        }

        // ProperHit here means perfect (above 0.8), not merely above jumpForce.
        Camera.main.SendMessage("ItemHitHandler", new ItemHitData { SourceRobot = robot, TargetItem = this, ProperHit = properHit > 0.8f }, SendMessageOptions.DontRequireReceiver);
    }

    private void BlinkHandler()
    {
        Jump();
    }

    /// <summary>
    /// Moves this ItemMod directly on top of its previous stage. Used when you miss the StageModule but pass above it in the air.
    /// </summary>
    private void MoveToLastStageHandler()
    {
        // Each pass enables the next stage, so the loop ends at the last stage. It does not run if
        // every child renderer is hidden.
        while (IsEnabled() && !IsLastStage())
            NextStage();
    }

    public bool EndOfBelt()
    {
        // True once the item is within a tenth of the slot spacing of the upper limit.
        return transform.position.x > robofonics.itemLimits.y - Item.distanceBetweenItems * 0.1f;
    }

    public bool IsLastStage()
    {
        return stages[stages.Length - 1].enabled;
    }

    private void NextStage()
    {
        // Moves the enabled flag from the first enabled stage to the one after it. At the last
        // stage nothing changes.
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].enabled == true && i != stages.Length - 1)
            {
                stages[i].enabled = false;
                stages[i + 1].enabled = true;
                break;
            }
        }
    }

    private void Jump()
    {
        if (!jumping)
        {
            jumping = true;
            yVelocity = jumpForce;
        }
    }

    private void Flatten(Transform inFrontOfSlot)
    {
        if (flattened)
            return;

        // The squash vector is rotated into the item's orientation and multiplied by originalScale
        // per axis. Abs drops the sign flips from rotation. With no rotation the result is (x,
        // 0.3y, 0.5z).
        Vector3 rot = transform.rotation * flatScale;

        Vector3 newScale = new Vector3(Mathf.Abs(originalScale.x * rot.x), Mathf.Abs(originalScale.y * rot.y), Mathf.Abs(originalScale.z * rot.z));
        
        transform.localScale = newScale;

        // Find the bottom-most stage that is enabled. Adjust our height to compensate.
        Renderer enabledStage = null;
        foreach (var stage in stages)
        {
            if (stage.enabled)
            {
                enabledStage = stage;
                break;
            }
        }
        // Lowers or raises the item by the gap between the stage's lower bound and the recorded
        // start height.
        if (enabledStage != null)
            transform.position += Vector3.up * (enabledStage.bounds.min.y - originalPos.y);

        // Set once here; cleared only by RespawnHandler, so repeated bad hits do not squash again.
        flattened = true;
    }

    private void DisableItemHandler()
    {
        // hide yourself
        var stages = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < stages.Length; i++)
        {
            stages[i].enabled = false;
        }
    }

    private void EnableItemHandler()
    {
        // show yourself
        var stages = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < stages.Length; i++)
        {
            stages[i].enabled = true;
        }
    }

    public bool IsEnabled()
    {
        bool enabled = false;

        // True if any child renderer is enabled.
        var stages = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].enabled)
            {
                enabled = true;
            }
        }

        return enabled;
    }

    public override void SyncPosition(ItemBase itemBase)
    {
        var item = (ItemMod)itemBase;

        // Copies the other item's Robofonics reference and base position, so both items track the
        // same spot.
        robofonics = item.robofonics;
        originalPos = item.originalPos;
        trackingPosition = item.trackingPosition;
    }

    private void RespawnHandler()
    {
        // Only y and z are restored; UpdateHandler sets x from trackingPosition.
        transform.position = new Vector3(transform.position.x, originalPos.y, originalPos.z);
        transform.localScale = originalScale;

        flattened = false;

        // All renderers are shown first, then ResetStages hides all except the first stage.
        EnableItemHandler();
        ResetStages();

        gameObject.layer = 10;
    }
}
