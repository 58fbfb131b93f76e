using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 탄환 시각화 담당
/// </summary>
public class BulletView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Transform visualRoot;

    [Header("Death Effect Settings")]
    [SerializeField] private GameObject popParticlePrefab;

    private static readonly int GlowColorId = Shader.PropertyToID("_GlowColor");
    /// <summary>
    /// One queue per prefab name, shared by every BulletView. Prefabs with the same name therefore
    /// share pooled instances.
    /// </summary>
    private static Dictionary<string, Queue<GameObject>> _visualPool = new();

    private MaterialPropertyBlock _mpb;
    private GameObject _currentVisual;
    private string _currentVisualKey;
    private Renderer _activeRenderer;

    // 📦 데이터
    public BulletState State { get; private set; }
    public bool IsActive { get; private set; }

    private void Awake()
    {
        _mpb = new MaterialPropertyBlock();
    }

    /// <summary>
    /// Factory에서 생성 후 호출
    /// </summary>
    public void Initialize(BulletState state)
    {
        State = state;
        IsActive = true;

        if (state.VisualObject != null && state.VisualObject.visualObject != null)
        {
            // 3D 모델 모드: 기본 SpriteRenderer는 숨김
            if (spriteRenderer != null) spriteRenderer.enabled = false;

            // visualRoot 미연결 시 자식 컨테이너 자동 생성
            if (visualRoot == null)
            {
                GameObject rootObj = new GameObject("VisualRoot");
                rootObj.transform.SetParent(transform, false);
                rootObj.transform.localPosition = Vector3.zero;
                visualRoot = rootObj.transform;
            }

            _currentVisualKey = state.VisualObject.visualObject.name;
            if (!_visualPool.TryGetValue(_currentVisualKey, out var pool))
            {
                pool = new Queue<GameObject>();
                _visualPool[_currentVisualKey] = pool;
            }

            _currentVisual = null;
            // Skips entries that Unity reports as destroyed, so only a live instance is reused. If
            // none is found, a new one is instantiated.
            while (pool.Count > 0)
            {
                _currentVisual = pool.Dequeue();
                if (_currentVisual != null) break;
                _currentVisual = null;
            }

            if (_currentVisual != null)
            {
                _currentVisual.SetActive(true);
                _currentVisual.transform.SetParent(visualRoot, false);
            }
            else
            {
                _currentVisual = Object.Instantiate(state.VisualObject.visualObject, visualRoot, false);
            }
            // visualRoot 기준 로컬 리셋
            _currentVisual.transform.localPosition = Vector3.zero;
            _currentVisual.transform.localRotation = Quaternion.identity;

            // Only the first Renderer found under the model receives the glow colour.
            _activeRenderer = _currentVisual.GetComponentInChildren<Renderer>();
        }
        else if (spriteRenderer != null)
        {
            // 기본 2D 모드
            spriteRenderer.enabled = true;
            _activeRenderer = spriteRenderer;
        }

        // 탄환 상태의 글로우 색상을 MPB에 주입
        ApplyGlowColor(state.Color);

        // 초기 크기 적용 (3D 모델 사용 시 크기는 모델에만, UpdateVisual과 동일)
        transform.localScale = _currentVisual == null ? Vector3.one * state.Size : Vector3.one;
    }

    private void ApplyGlowColor(Color color)
    {
        if (_activeRenderer == null) return;

        // Reads the current block first so other overrides already on the renderer are kept.
        _activeRenderer.GetPropertyBlock(_mpb);
        _mpb.SetColor(GlowColorId, color);
        _activeRenderer.SetPropertyBlock(_mpb);
    }

    /// <summary>
    /// 매 프레임 호출 - 상태를 읽어서 시각화
    /// </summary>
    public void UpdateVisual()
    {
        if (!IsActive) return;

        // 위치
        transform.position = State.Position;

        // 스케일 (3D 모델 미사용 시 transform에, 사용 시 3D 모델에 적용)
        if (_currentVisual == null)
        {
            transform.localScale = Vector3.one * State.Size;
        }
        else
        {
            _currentVisual.transform.localScale = Vector3.one * State.Size;
        }

        // 회전 (방향으로)
        if (State.Direction != Vector2.zero)
        {
            // The minus 90 degrees turns local up toward the heading. For example, (1,0) gives -90
            // and (0,1) gives 0.
            float angle = Mathf.Atan2(State.Direction.y, State.Direction.x) * Mathf.Rad2Deg - 90f;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }

    [SerializeField] private float popParticleLifetime = 2f; // 파티클 유지 시간

    /// <summary>
    /// 풀로 반환
    /// </summary>
    public void Deactivate()
    {
        // Runs first, while the transform still holds the final position. The effect is not
        // parented, so deactivating this object does not hide it.
        SpawnPopParticles();

        IsActive = false;
        
        // 렌더러 유효성 검사 및 MPB 초기화 (전체 VFX 색상 방지)
        if (_activeRenderer != null)
        {
            _activeRenderer.GetPropertyBlock(_mpb);
            // Clears the glow override so the renderer does not carry this bullet's colour into
            // its next use.
            _mpb.Clear();
            _activeRenderer.SetPropertyBlock(_mpb);
        }
        
        if (_currentVisual != null)
        {
            _currentVisual.SetActive(false);
            // Unparenting keeps the pooled visual out of this bullet's hierarchy, so another
            // BulletView can take it over.
            _currentVisual.transform.SetParent(null, false);
            // The queue for this key was created in Initialize, so the lookup normally succeeds.
            if (_currentVisualKey != null && _visualPool.TryGetValue(_currentVisualKey, out var pool))
            {
                pool.Enqueue(_currentVisual);
            }
            _currentVisual = null;
            _currentVisualKey = null;
        }

        _activeRenderer = null;
        if (spriteRenderer != null) spriteRenderer.enabled = true;

        gameObject.SetActive(false);
    }

    private void SpawnPopParticles()
    {
        if (popParticlePrefab == null) return;

        GameObject effect = Instantiate(popParticlePrefab, transform.position, Quaternion.identity);
        
        // [핵심] 풀 반환 후에도 터지는 모습을 완성하도록 설정된 시간 동안 유지
        Destroy(effect, popParticleLifetime);
    }

    // 풀에서 꺼낼 때 호출
    public void Activate()
    {
        gameObject.SetActive(true);
    }
}
