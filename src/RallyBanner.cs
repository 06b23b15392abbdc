/*
 * Drives one pooled rally banner. It drops from above onto its target, draws a ground circle
 * showing its range once it lands, blinks during its last two seconds, and then asks
 * CombatSimulation to return it to the pool. CombatSimulation calls Deploy after positioning it,
 * and OnEnable resets the lifetime so a reused banner starts with its full time.
 */
using UnityEngine;

public class RallyBanner : MonoBehaviour
{
    public const float BANNER_ALIVE_TIME = 10f;
    public const float RALLY_BANNER_RANGE = 50f;

    float _aliveTime;

    float _deployTime;
    bool _isDeploying;
    Vector3 _tweenStart;
    Vector3 _tweenEnd;

    float _timeOutStep;
    float _timeOutDelta;

    LineRenderer _lineRenderer;
    MeshRenderer _meshRenderer;

    LineRenderer _pLineRenderer
    {
        get
        {
            if (_lineRenderer == null)
            {
                _lineRenderer = gameObject.GetComponent<LineRenderer>();

                // Fallback for old prefabs
                if (_lineRenderer == null)
                {
                    _lineRenderer = gameObject.AddComponent<LineRenderer>();
                    _lineRenderer.material = new Material(Shader.Find("Unlit/Texture"));
                }
            }

            return _lineRenderer;
        }
    }

    MeshRenderer _pMeshRenderer
    {
        get
        {
            if (_meshRenderer == null)
            {
                _meshRenderer = GetComponentInChildren<MeshRenderer>();
            }

            return _meshRenderer;
        }
    }

    void OnEnable()
    {
        _aliveTime = BANNER_ALIVE_TIME;
    }

    /// <summary>
    /// Starts a 0.25 second fall from 15 units above pos. It also resets the blink timer so a
    /// banner reused from the pool blinks from the first interval again. The range circle stays
    /// hidden until landing.
    /// </summary>
    public void Deploy(Vector3 pos)
    {
        _tweenStart = pos + (Vector3.up * 15f);
        _tweenEnd = pos;

        _deployTime = Time.time;
        _isDeploying = true;

        _timeOutStep = 0.25f;
        _timeOutDelta = 0f;
        transform.position = _tweenStart;

        _pMeshRenderer.enabled = true;
        _pLineRenderer.enabled = false;
    }

    /// <summary>
    /// Draws the range circle around the banner at y 0.1. With 0.5 radian steps, vertexMax is
    /// (int)(6.283 / 0.5) + 1 = 13. The loop fills indices 0 to 12 at angles 0 to 6.0, and index 13
    /// repeats the first point to close the ring. The radius is the square root of
    /// RALLY_BANNER_RANGE, about 7.07.
    /// </summary>
    void GenerateCircle()
    {
        float detail = .5f;
        int vertexMax = (int)(Mathf.PI * 2f / detail) + 1;
        float radius = Mathf.Sqrt(RALLY_BANNER_RANGE);

        _pLineRenderer.enabled = true;
        _pLineRenderer.SetColors(Color.white, Color.white);
        _pLineRenderer.SetWidth(.2f, .2f);
        _pLineRenderer.SetVertexCount(vertexMax + 1);

        Vector3 startingPoint = Vector3.zero;

        int vertex = 0;
        for (float angle = 0f; angle < Mathf.PI * 2f; angle += detail)
        {
            if (vertex >= vertexMax)
            {
                break;
            }

            float xPos = radius * Mathf.Cos(angle);
            float zPos = radius * Mathf.Sin(angle);

            Vector3 pos = new Vector3(xPos + transform.position.x, .1f, zPos + transform.position.z);

            if (vertex == 0)
            {
                startingPoint = pos;
            }

            _pLineRenderer.SetPosition(vertex, pos);
            vertex++;
        }

        _pLineRenderer.SetPosition(vertex, startingPoint);
    }

    void Update()
    {
        _aliveTime -= Time.deltaTime;

        if (_isDeploying)
        {
            // Squaring the 0 to 1 progress makes the fall speed up as the banner nears the ground.
            float timeDelta = (Time.time - _deployTime) / 0.25f;
            if (timeDelta <= 1f)
            {
                Vector3 pos = Vector3.Lerp(_tweenStart, _tweenEnd, timeDelta * timeDelta);
                transform.position = pos;
            }
            else
            {
                transform.position = _tweenEnd;
                _isDeploying = false;

                if (SFXTriggerManager.Instance != null)
                {
                    SFXTriggerManager.Instance.Fire("DefensiveBanner", gameObject);
                }

                GenerateCircle();
            }
        }

        // Each toggle shortens the interval by 10%, giving 0.225, then 0.2025 seconds and so on,
        // so the flicker gets faster until the banner is removed.
        if (_aliveTime <= 2f)
        {
            if (_timeOutDelta <= 0f)
            {
                _timeOutStep *= 0.9f;
                _timeOutDelta = _timeOutStep;
                _pMeshRenderer.enabled = !_pMeshRenderer.enabled;
            }

            _timeOutDelta -= Time.deltaTime;
        }

        // At zero the banner returns itself through CombatSimulation, which disposes of it and
        // clears the slot for a new banner.
        if (_aliveTime <= 0f)
        {
            if (CombatSimulation.Instance != null)
            {
                CombatSimulation.Instance.ReturnBanner();
            }
        }
    }
}
