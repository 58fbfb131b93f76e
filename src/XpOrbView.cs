/*
 * Shows one orb from an XpOrbState: Initialize stores it, sets scale and tint, and marks the view
 * active, then each UpdateVisual call copies the state's position and adds a small bob.
 */
using UnityEngine;

public class XpOrbView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    public XpOrbState State { get; private set; }
    public bool IsActive { get; private set; }

    public void Initialize(XpOrbState state)
    {
        State = state;
        IsActive = true;

        transform.localScale = Vector3.one * state.Size;
        spriteRenderer.color = state.Color;
    }

    public void UpdateVisual()
    {
        if (!IsActive) return;

        transform.position = State.Position;
        
        // The instance ID shifts each orb's phase, and the two 0.1 factors cap the bob at 0.01
        // units. Resetting position first keeps the offset from piling up.
        float pulse = Mathf.Sin(Time.time * 5f + GetInstanceID()) * 0.1f;
        transform.localPosition += Vector3.up * pulse * 0.1f;
    }

    public void Deactivate()
    {
        IsActive = false;
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }
}
