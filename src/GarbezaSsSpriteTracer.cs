/*
 * Tracks the combined position, rotation, scale and opacity of one named part of an SsSprite.
 * SetSprite resolves the part and collects its resource chain from that part up to, but not
 * including, the root; Update recomputes the values every frame from that chain at the sprite's
 * current frame. With no sprite bound the values fall back to Reset's defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaSsSpriteTracer : MonoBehaviour
{
    private SsSprite m_sprite = null;
    private SsPart m_part = null;
    /// <summary>
    /// Ordered from the traced part outward through its ancestors; a part flagged IsRoot is never
    /// added.
    /// </summary>
    private List<SsPartRes> m_partResList = new List<SsPartRes>();

    private Vector3 m_position = Vector3.zero;
    private Vector3 m_scale = Vector3.zero;
    private float m_rotation = 0.0f;
    private float m_alpha = 0.0f;


    public Vector3 Position
    {
        get
        {
            return this.m_position;
        }
    }

    public Vector3 Scale
    {
        get
        {
            return this.m_scale;
        }
    }

    public float Rotation
    {
        get
        {
            return this.m_rotation;
        }
    }

    public Quaternion RotationQuaternion
    {
        get
        {
            return Quaternion.AngleAxis(this.Rotation, new Vector3(0.0f, 0.0f, 1.0f));
        }
    }

    public float Alpha
    {
        get
        {
            return this.m_alpha;
        }
    }

    void Update()
    {
        if (this.m_sprite != null)
        {
            // Null-type and root-level parts get their position by summing keyframe offsets along
            // the chain; other parts read the translation column of their root-to-part matrix.
            bool isNull = (this.m_part._res.Type == SsPartType.Null) ? true : false;
            bool isRootPart = (this.m_part._res.ParentId <= 0) ? true : false;

            if (!isNull && !isRootPart)
            {
                this.m_position = this.m_part.RootToPartMatrix.GetColumn(3);
            }
            else
            {
                this.m_position = Vector3.zero;
            }

            this.m_rotation = 0.0f;
            this.m_scale = Vector3.one;
            this.m_alpha = 1.0f;

            // Truncated for keyframe lookup, so frame 12.7 samples frame 12.
            int currentFrame = (int)this.m_sprite.AnimFrame;

            foreach (SsPartRes partRes in this.m_partResList)
            {
                if (isNull || isRootPart)
                {
                    this.m_position.x += partRes.PosX(currentFrame);
                    // PosY is subtracted, so a keyframe value of 5 lowers y by 5.
                    this.m_position.y += -partRes.PosY(currentFrame);
                }

                // Angles add along the chain while scale and opacity multiply: alpha 0.5 under a
                // parent at 0.8 gives 0.4.
                this.m_rotation += partRes.Angle(currentFrame);

                this.m_scale.x *= partRes.ScaleX(currentFrame);
                this.m_scale.y *= partRes.ScaleY(currentFrame);

                this.m_alpha *= partRes.Trans(currentFrame);
            }
        }
        else
        {
            this.Reset();
        }
    }

    /// <summary>
    /// A null sprite or empty name returns before clearing, keeping the previous binding; any later
    /// early return leaves the tracer cleared, because m_sprite is assigned only once the chain is
    /// complete.
    /// </summary>
    public void SetSprite(SsSprite sprite, string partName)
    {
        if (sprite == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(partName))
        {
            return;
        }
        this.ClearSprite();

        this.m_part = sprite.GetPart(partName);
        if (this.m_part == null)
        {
            return;
        }

        SsPartRes partRes = null;
        foreach (SsPartRes partResList in sprite.PartResList)
        {
            if (partResList.Name == partName)
            {
                partRes = partResList;
                break;
            }
        }

        if (partRes == null)
        {
            return;
        }
        
        this.m_partResList.Add(partRes);

        while (partRes.HasParent)
        {
            // ParentId is used as an index into PartResList, so ids must match list positions.
            partRes = sprite.PartResList[partRes.ParentId];

            if (partRes != null)
            {
                if (partRes.IsRoot)
                {
                    break;
                }
                this.m_partResList.Add(partRes);
            }
        }
        this.m_sprite = sprite;
    }

    public void ClearSprite()
    {
        this.m_sprite = null;
        this.m_part = null;
        this.m_partResList.Clear();
        this.Reset();
    }

    public void ForceUpdate()
    {
        this.Update();
    }

    /// <summary>
    /// Alpha resets to 0 while Update starts from 1, so an unbound tracer reports full
    /// transparency.
    /// </summary>
    public void Reset()
    {
        this.m_position = Vector3.zero;
        this.m_scale = Vector3.one;
        this.m_rotation = 0.0f;
        this.m_alpha = 0.0f;
    }
}
