/*
 * Shows queued hints one at a time on one panel. ShowHint enqueues and starts the coroutine only
 * while _isShowing is false. Each run fades the panel in over 0.3 seconds, holds for hintDuration,
 * fades out, then restarts itself. When it finds the queue empty it clears the flag.
 */
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;

public class TutorialHintSystem : MonoBehaviour
{
    public static TutorialHintSystem Instance { get; private set; }

    [SerializeField] private CanvasGroup hintPanel;
    [SerializeField] private TMP_Text hintText;
    [SerializeField] private float hintDuration = 3f;

    private Queue<string> _hintQueue = new Queue<string>();
    private bool _isShowing = false;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        
        // The panel starts invisible and lets clicks through until a hint appears.
        hintPanel.alpha = 0f;
        hintPanel.blocksRaycasts = false;
    }

    public void ShowHint(string text)
    {
        _hintQueue.Enqueue(text);
        
        if (!_isShowing)
        {
            StartCoroutine(ShowNextHint());
        }
    }

    private IEnumerator ShowNextHint()
    {
        if (_hintQueue.Count == 0)
        {
            _isShowing = false;
            yield break;
        }

        _isShowing = true;
        string hint = _hintQueue.Dequeue();
        
        hintText.text = hint;
        hintPanel.alpha = 0f;
        hintPanel.blocksRaycasts = true;

        float t = 0f;
        
        // Appear
        while (t < 0.3f)
        {
            t += Time.deltaTime;
            hintPanel.alpha = Mathf.Lerp(0f, 1f, t / 0.3f);
            yield return null;
        }

        // WaitForSeconds and the Time.deltaTime fades follow timeScale, so a time-scale pause
        // freezes the hint mid-show.
        yield return new WaitForSeconds(hintDuration);

        t = 0f;
        
        // Disappear
        while (t < 0.3f)
        {
            t += Time.deltaTime;
            hintPanel.alpha = Mathf.Lerp(1f, 0f, t / 0.3f);
            yield return null;
        }

        hintPanel.blocksRaycasts = false;
        StartCoroutine(ShowNextHint());
    }
}
