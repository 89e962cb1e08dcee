/*
 * Runs server-side movement checks on one player and turns them on and off from mode state changes
 * that arrive once InitCSI subscribes to the ClientServerInteractor. During Preparation states
 * other than FirstPreparation, each physics step measures the player's distance from their team's
 * start area and teleports them back when it is too large. During InRound, horizontal distance is
 * summed over windows of about one second and compared with a scaled speed limit. Reaching the
 * violation limit kicks the player. On clients the component disables itself in Start.
 */
using UnityEngine;

public class AC : MonoBehaviour
{
    [SerializeField] private PlayerData _data;
    /// <summary>
    /// A start-area distance equal to this value already counts as a violation, because the check
    /// uses &gt;=.
    /// </summary>
    [SerializeField] private float _maxStartAreaDistance;
    [SerializeField, SnapRange(0, 100, 1)]
    private int _speedLimitAdditionPercent;
    /// <summary>
    /// Number of over-limit speed windows that triggers a kick; the counter only ever increases
    /// here, so violations add up across rounds.
    /// </summary>
    [SerializeField] private int _maxSpeedViolations;

    private const string _logStart = "[AC]";

    private NetworkPlayer NetworkPlayer => _data.NetworkPlayer;

    private ClientServerInteractor _csi;

    private bool _startAreaCheck;
    private StartArea _startArea;

    /// <summary>
    /// Set while a teleport back to the start position is pending, so that start-area checks pause
    /// for that time.
    /// </summary>
    private bool _tpInProcess;

    // Speeding
    private bool _speedCheck;
    private float _speedCheckPassedTime;
    private float _accumulatedDistance;
    private Vector2 _speedCheckLastPos;
    private int _speedViolations;

    private void Start()
    {
        if (Utils.IsNotServer)
        {
            enabled = false;
            return;
        }
    }

    private void FixedUpdate()
    {
        if (Utils.IsNotServer) return;

        if (_startAreaCheck)
        {
            StartAreaDistanceCheck();
        }

        if (_speedCheck)
        {
            WatchSpeed();
        }
    }

    private void StartAreaDistanceCheck()
    {
        if (_startAreaCheck == false || _startArea == null) return;
        if (_tpInProcess) return;
        // Players still preparing are not checked yet.
        if (NetworkPlayer.PreparationFinished == false) return;

        // Uses full 3D distance, unlike the speed check, which ignores height.
        float distance = Vector3.Distance(transform.position, _startArea.transform.position);

        if (distance >= _maxStartAreaDistance)
        {
            Logger.Log($"{_logStart} [Player {NetworkPlayer.OwnerClientId}] Start area distance violation detected!");
            // Sends the player to TargetStartPos rather than to the start area object's own
            // position.
            NetworkPlayer.MoveToPointClientRpc(NetworkPlayer.TargetStartPos, flash: true);
            _tpInProcess = true;
            // Clear the flag after 1 second, giving the client time to apply the move before distance
            // is measured again.
            Utils.WaitAndPerform(1
                , () => 
                { 
                    _tpInProcess = false;
                });
        }
    }

    private void WatchSpeed()
    {
        if (NetworkPlayer.KilledInRound) return;

        // A window closes once the summed fixed timesteps reach one second, which is about 50
        // steps at 0.02 s each. The distance for that window is then treated as units per second.
        if (_speedCheckPassedTime >= 1f)
        {
            _speedCheckPassedTime = 0f;

            CheckSpeed(_accumulatedDistance);

            _accumulatedDistance = 0f;
            // The closing step adds no distance: the last position is simply resampled, so
            // movement during that step is not counted.
            _speedCheckLastPos = new Vector2(transform.position.x, transform.position.z);
        }
        else
        {
            Vector2 pos = new (transform.position.x, transform.position.z);
            _accumulatedDistance += Vector2.Distance(_speedCheckLastPos, pos);
            _speedCheckLastPos = pos;
            _speedCheckPassedTime += Time.fixedDeltaTime;
        } 
    }

    private void CheckSpeed(float speed)
    {
        // Worked example: MaxSpeed 5 with boost 1.2 gives 6, and an addition of 20 percent gives
        // 7.2, so a window of 7.2 units or more is a violation.
        float maxSpeed = _data.Mover.MaxSpeed * _data.HandsBoost.MaxSpeedBoost;
        maxSpeed += maxSpeed * (_speedLimitAdditionPercent * 0.01f);

        if (speed >= maxSpeed)
        {
            Logger.Log($"{_logStart} [Player {NetworkPlayer.OwnerClientId}] Movement speed {speed} is more than {maxSpeed}!");
            _speedViolations++;

            if (_speedViolations >= _maxSpeedViolations)
            {
                Logger.Log($"{_logStart} [Player {NetworkPlayer.OwnerClientId}] Kicking {NetworkPlayer.XsollaID} for high movement speed!");
                NetworkPlayer.Kick(KickSource.Cheating);
            }
        }
    }

    public void InitCSI()
    {
        if (Utils.IsNotServer) return;
        // Prevents subscribing to ModeStateChanged twice.
        if (_csi != null) return;

        // If no interactor is registered yet, nothing subscribes, and a later call can try again.
        if (ObjectsRegistry.TryGetObjectOfType(typeof(ClientServerInteractor), out MonoBehaviour mb))
        {
            _csi = (ClientServerInteractor)mb;
            _csi.ModeStateChanged += OnModeStateChanged;

            Logger.Log($"{_logStart} [Player {NetworkPlayer.OwnerClientId}] Initialized!");
        }
    }

    private void OnDestroy()
    {
        if (_csi != null)
        {
            _csi.ModeStateChanged -= OnModeStateChanged;
        }
    }

    private void OnModeStateChanged(State state)
    {
        // State changes are ignored for players without a team, so both check flags keep their
        // previous values.
        if (NetworkPlayer.InTeam == false) return;

        // Start area check
        _startAreaCheck = !(state is FirstPreparation) && state is Preparation;

        if (_startArea == null)
        {
            // The lookup is retried on every state change until an area for the player's team is
            // found.
            InitStartArea();
        }

        _speedCheck = state is InRound;
        if (_speedCheck)
        {
            // Restarts the window so that movement before the round began is not counted.
            _speedCheckLastPos = new Vector2(transform.position.x, transform.position.z);
            _speedCheckPassedTime = 0f;
            _accumulatedDistance = 0f;
        }
    }

    private void InitStartArea()
    {
        // The first area whose team matches is used. If none matches, _startArea stays null and
        // StartAreaDistanceCheck returns early.
        ObjectsRegistry.TryGetObjectsOfType(typeof(StartArea), out var startAreas);

        for (int i = 0; i < startAreas.Count; i++)
        {
            StartArea startArea = (StartArea)startAreas[i];

            if (startArea.Team == NetworkPlayer.TeamName)
            {
                _startArea = startArea;
                Logger.Log($"{_logStart} [Player {NetworkPlayer.OwnerClientId}] Start area initialized");
                break;
            }
        }
    }
}
