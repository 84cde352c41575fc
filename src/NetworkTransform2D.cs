/*
 * Synchronises a 2D object's position, velocity and scale from server to clients. On the server,
 * Update marks the object dirty when it moves or rescales, and OnSerialize writes a network
 * timestamp, a latency value and flagged blocks (2 for position and velocity, 4 for scale, ending
 * with 1). Clients store received states newest-first in m_BufferedState, timed by local receive
 * time minus measured latency. Each frame a client then either interpolates or extrapolates from
 * that buffer, or, in prediction mode, records its own positions in predictionStates and pulls
 * them toward server states through Reconciliation. Measured server-to-client latency is smoothed
 * over time by UpdateLatency.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


[NetworkSettings(channel = 1, sendInterval = 0.03f)]
public class NetworkTransform2D : NetworkBehaviour {
    
    Rigidbody2D rb;
    bool initialized = false;

    // latency
    internal struct ServerState{
        /// <summary>
        /// Local receive time minus measured latency, and minus the sender's latency value when lag
        /// compensation is on; ordering and playback use this time.
        /// </summary>
        internal  float serverTime;
        internal  float uncorrectedServerTime;
        internal  Vector2 pos;
        internal  Vector2 velocity;
    }
    /// <summary>
    /// Limits how often UpdateLatency may adjust the smoothed latency; it is reset whenever it has
    /// finished.
    /// </summary>
    GameTimer serverToClientLatencyTimer;
    /// <summary>
    /// Latest measured delay in ms; it stays -1 until the first packet, and UpdateLatency does
    /// nothing while it is not positive.
    /// </summary>
    float lastGettedServerToClientLatency = -1;
    public float serverToClientLatencyFactor = 3f;
    /// <summary>
    /// Smoothed delay in ms that UpdateInterpolation subtracts from its playback time; the initial
    /// packet seeds it directly.
    /// </summary>
    float currentServerToClientLatencyMs = 0;
    public bool debugPacket = false;

    // optimization
    float lastSerializedTime = -1;
    /// <summary>
    /// Set when the last serialize saw movement, so one more position block is sent after the
    /// object stops and clients get its resting position.
    /// </summary>
    bool s_MemoMoving = false;
    Vector2 s_MemoPosition = Vector2.zero;
    Vector2 s_MemoScale = Vector2.zero;

    // Interpolation
    [Header("Interpolation")]
    public bool interpolationMode = true;
    public bool velocityInterpolationMode = true;
    public bool debugInterpolation = false;
    /// <summary>
    /// Playback lag in seconds behind the estimated server time, so there are usually two buffered
    /// states to blend between.
    /// </summary>
    public float m_InterpolationBackTime = 0.1f;
    /// <summary>
    /// How far in seconds past the newest state the position may be extrapolated before only the
    /// velocity is reset.
    /// </summary>
    public float m_ExtrapolationLimit = 0.5f;
    /// <summary>
    /// Slot 0 holds the newest state; m_TimestampCount counts valid slots and is capped at the
    /// array's 40 entries.
    /// </summary>
    ServerState[] m_BufferedState = new ServerState[40];
    int m_TimestampCount;

    // Prediction
    [Header("Prediction")]
    public bool predictionMode = false;
    public bool clientServerPredictionLagCompensation = false;
    public bool debugPrediction = false;
    /// <summary>
    /// Slow reconciliation starts when the error exceeds slowReconciliationMax and continues while
    /// it stays above slowReconciliationMin, which prevents flicker around one threshold.
    /// </summary>
    public float slowReconciliationMax = 0.25f;
    public float slowReconciliationMin = 0.1f;
    /// <summary>
    /// Multiplied by Time.deltaTime to give the fraction of the error corrected per frame: 10 ×
    /// 0.016 s corrects 16%.
    /// </summary>
    public float slowReconciliationRatio = 10f;
    /// <summary>
    /// Error above which a received packet corrects the full difference at once (ratio 1).
    /// </summary>
    public float reconciliationDistance = 1.0f;
    bool reconciliationActivate = false;
    internal struct ClientPredictionState {
	    internal float timestamp;
	    internal Vector2 pos;
	}

	/// <summary>
	/// Locally recorded positions, oldest first and capped at 100, that server states are compared
	/// against in prediction mode.
	/// </summary>
	List<ClientPredictionState> predictionStates = new List<ClientPredictionState>();

    [Header("TestDummy")]
    public GameObject dummy = null; 
    
    void Start () {
        SetRB ();
        ClientToServerLatency = 0;
        serverToClientLatencyTimer = new GameTimer(1, true);
    }

    /// <summary>
    /// Sent as a double in every packet; the receiver subtracts it from its server time only when
    /// clientServerPredictionLagCompensation is on.
    /// </summary>
    public float ClientToServerLatency { get; set; }

    public override bool OnSerialize (NetworkWriter writer, bool initialState){

        SetRB ();

        var position = GetPosition ();
        Vector2 scale;
        scale = new Vector2(transform.localScale.x, transform.localScale.y);

        // Seconds since the previous serialize, or 0 for the initial state; it is used only to
        // estimate velocity.
        float timeDelta = (!initialState ? GetTime() - lastSerializedTime : 0);

        // The reader expects exactly this order: timestamp, latency double, then flagged blocks.
        writer.Write (NetworkTransport.GetNetworkTimestamp());
        writer.Write((double)ClientToServerLatency);
        if(initialState || ! position.Equals(s_MemoPosition) || s_MemoMoving){
            writer.WritePackedUInt32 (2);

            writer.Write (position);

            if(velocityInterpolationMode){ // update velocity
                writer.Write (rb.velocity);
            }
            else{ // eval velocity
                // Without velocityInterpolationMode, velocity is estimated from displacement:
                // moving from (0,0) to (0.3,0) in 0.03 s gives (10,0). A near-zero move or a zero
                // delta sends zero instead of dividing.
                if(Vector2.Distance(position, s_MemoPosition) < 0.001f || timeDelta <= 0){
                    writer.Write (Vector2.zero);
                }
                else{
                    var newVelocity = (position - s_MemoPosition) / timeDelta;
                    writer.Write (newVelocity);
                }
            }

            // Computed before the memo is overwritten, so it compares against the previous
            // position.
            s_MemoMoving = !position.Equals(s_MemoPosition);
            s_MemoPosition = position;
        }


        if(initialState || ! scale.Equals(s_MemoScale)){
            writer.WritePackedUInt32 (4);

            writer.Write (scale);

            s_MemoScale = scale;
        }

        // Terminator flag that ends the reader's loop.
        writer.WritePackedUInt32 (1);


        lastSerializedTime = GetTime();

        // Clears the dirty mask so that UpdateServer must mark the object again before the next
        // send.
        SetDirtyBit (0);
        return true;
    }

    public override void OnDeserialize (NetworkReader reader, bool initialState) {
        byte error;
        
        // The timestamp is read first to match the writer. With an 80 ms delay and a receive time
        // of 10.00 s, serverTime becomes 9.92, or 9.87 with 0.05 of lag compensation.
        var remoteDelayMs = NetworkTransport.GetRemoteDelayTimeMS (
            NetworkManager.singleton.client.connection.hostId,
            NetworkManager.singleton.client.connection.connectionId,
            reader.ReadInt32(),
            out error
        );
        var latency = remoteDelayMs / 1000f;
        if(initialState){
            currentServerToClientLatencyMs = remoteDelayMs;
        }
        lastGettedServerToClientLatency = remoteDelayMs;

        SetRB ();

        initialized = true;

        float uncorrectedServerTime = GetTime();
        float lagCompensation = (float)reader.ReadDouble();
        float serverTime = uncorrectedServerTime - latency;
        if(clientServerPredictionLagCompensation){
            serverTime -= lagCompensation;
        }

        int flags = 0;
        do {
            flags = (int) reader.ReadPackedUInt32();


            if((flags & 2) != 0){

                Vector2 pos = reader.ReadVector2 ();
                Vector2 velocity = reader.ReadVector2 ();


                // Only states older than the newest one need a search for their slot; newer ones
                // go to slot 0.
                bool olderThanLatest = serverTime < m_BufferedState[0].serverTime;
                // stop interpolation if serverState arrives too late
                if(interpolationMode && serverTime < m_BufferedState[2].serverTime){
                    continue;
                }

                // sort new state in buffer
                int timestampPosition = 0;
                // Walks from the oldest slot toward the newest while the new time is newer, then
                // inserts just after. Times [5,4,3] with a new 3.5 stop at slot 1 and insert at 2,
                // giving [5,4,3.5,3].
                if(olderThanLatest){
                    timestampPosition = m_TimestampCount - 1;
                    while(timestampPosition > 0){
                        if(serverTime > m_BufferedState[timestampPosition].serverTime){
                            timestampPosition--;
                        }
                        else {
                            break;
                        }
                    }

                    timestampPosition++;
                }

                // A position beyond the buffer skips this state; the loop carries on with the next
                // flag, so a scale that follows is still read.
                if(timestampPosition > m_TimestampCount || timestampPosition >= m_BufferedState.Length){
                    continue;
                }


                // Scroll back
                for (int t=Mathf.Min(m_TimestampCount, m_BufferedState.Length-1);t>timestampPosition;t--)
                {
                    m_BufferedState[t] = m_BufferedState[t-1];
                }

                // Add new state
                var state = new ServerState();
                state.serverTime = serverTime;
                state.uncorrectedServerTime = uncorrectedServerTime;
                state.pos = pos;
                state.velocity = velocity;
                m_BufferedState[timestampPosition] = state;


                if(dummy != null){
                    dummy.transform.position = pos.ToVector3(dummy.transform.position.z);
                }

                m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);


                // update position
                if(initialState){
                    SetPosition (pos);
                }else if (interpolationMode) {
                    OnDeserializeInterpolation (state);
                }
                else if(predictionMode) {
                    OnDeserializePrediction (state);
                }
            }
            
            // A scale block may follow a position block in the same packet; the loop ends at flag
            // 1 or at a zero flag.
            if((flags & 4) != 0){ // update scale
                Vector2 scale = reader.ReadVector2 ();
                transform.localScale = new Vector3 (scale.x, scale.y, transform.localScale.z);
            }
            
        } while((flags & 1) == 0 && flags != 0);
    }

    void SetRB(){
        if (rb == null) {
            rb = GetComponent<Rigidbody2D> ();
        }
    }

    /// <summary>
    /// The transform is used when interpolating or on the server, and the rigidbody when predicting
    /// on a client; SetPosition writes to the same target.
    /// </summary>
    Vector2 GetPosition(){
        SetRB ();

        if(interpolationMode || NetworkServer.active){
            return transform.position.ToVector2();
        }

        return rb.position;
    }

    void SetPosition(Vector2 position){
        SetRB ();

        if(interpolationMode || NetworkServer.active){
            transform.position = position.ToVector3(transform.position.z);
            return;
        }
        
        rb.position = position;
    }

    void OnDeserializeInterpolation(ServerState serverState){

    }

    /// <summary>
    /// Finds the newest recorded state at or before the server time, together with the state after
    /// it, and compares the lerped client position at that time. States at 1.0 s (0,0) and 1.1 s
    /// (1,0) with a server state at 1.05 s (2.6,0) give (0.5,0); the 2.1 error exceeds 1, so a full
    /// correction follows. There is no pair when the server time is outside the recorded range.
    /// </summary>
    void OnDeserializePrediction(ServerState serverState){

        if(predictionStates.Count <= 1){
            return;
        }

        ClientPredictionState state1 = predictionStates[0];
        ClientPredictionState state2 = predictionStates[1];

        bool twoPredictionStates = false;
        int i = 0;
        for(i = (predictionStates.Count - 1); i >= 0; i--){
            if(serverState.serverTime >= predictionStates[i].timestamp){
                state1 = predictionStates[i];

                if(i < (predictionStates.Count - 1) ){
                    state2 = predictionStates[i + 1];
                    twoPredictionStates = true;
                }

                break;
            }
        }

        if(twoPredictionStates){

            float  timeBetweenState1andState2 =  state2.timestamp - state1.timestamp;
            float timeWithInterpolation = 0;
            if(timeBetweenState1andState2 > 0){
                timeWithInterpolation = (serverState.serverTime - state1.timestamp) / timeBetweenState1andState2;
            }

            Vector2 correctXPosInterpolate = Vector2.Lerp (state1.pos, state2.pos, timeWithInterpolation);
            
            if(Vector2.Distance(correctXPosInterpolate, serverState.pos) > reconciliationDistance){
                Reconciliation(serverState, correctXPosInterpolate, i, 1, (timeWithInterpolation > 0.0001f));
            }
        }
    }

    /// <summary>
    /// Runs every frame against the newest buffered state and uses the same search as
    /// OnDeserializePrediction, but corrects only part of the error per frame, with hysteresis
    /// between the two thresholds.
    /// </summary>
    void UpdateSlowReconciliation(){
        if(predictionStates.Count <= 1 || m_BufferedState.Count() <= 0){
            return;
        }

        ClientPredictionState state1 = predictionStates[0];
        ClientPredictionState state2 = predictionStates[1];
        ServerState currentServerState = m_BufferedState[0];

        bool twoPredictionStates = false;
        int i = 0;
        for(i = (predictionStates.Count - 1); i >= 0; i--){
            if(currentServerState.serverTime >= predictionStates[i].timestamp){
                state1 = predictionStates[i];

                if(i < (predictionStates.Count - 1) ){
                    state2 = predictionStates[i + 1];
                    twoPredictionStates = true;
                }

                break;
            }
        }

        if(twoPredictionStates){

            float  timeBetweenState1andState2 =  state2.timestamp - state1.timestamp;
            float timeWithInterpolation = 0;
            if(timeBetweenState1andState2 > 0){
                timeWithInterpolation = (currentServerState.serverTime - state1.timestamp) / timeBetweenState1andState2;
            }

            Vector2 clientPosition = Vector2.Lerp (state1.pos, state2.pos, timeWithInterpolation);
            
            if(Vector2.Distance(clientPosition, currentServerState.pos) > (!reconciliationActivate ? slowReconciliationMax : slowReconciliationMin) ){
                reconciliationActivate = true;
                Reconciliation(currentServerState, clientPosition, i, Time.deltaTime * slowReconciliationRatio, timeWithInterpolation > 0.0001f);
            }
            else{
                reconciliationActivate = false;
            }
        }
    }

    void Reconciliation(ServerState serverState, Vector2 clientPosition, int predictionStatePosition, float reconciliationRatio, bool interpolatedTimestamp){
        // The scaled correction moves the current position, and the same amount is added to every
        // later recorded state so that future comparisons account for it.
        Vector2 correction = serverState.pos - clientPosition; // we want to make up the difference between where the client thinks it is now vs where it should be.

        // This ratio indicates how much to correct, If set to 1, then the packet will make you client snap right to its position,
        // but this will be completely unrealistic and jerky. To make the corrections smoother
        correction = correction * reconciliationRatio;

        

        SetPosition(GetPosition () + correction);

        ClientPredictionState newClientPredictionState;
        newClientPredictionState.pos = serverState.pos;
        newClientPredictionState.timestamp = serverState.serverTime;

        // An interpolated server time is inserted after index i, otherwise it replaces the state
        // at i. The shift then starts after the recorded state.
        if(interpolatedTimestamp){
            predictionStates.Insert(++predictionStatePosition, newClientPredictionState);
        }else{
            predictionStates[predictionStatePosition] = newClientPredictionState;
        }

        predictionStatePosition++;
        for(; predictionStatePosition < predictionStates.Count; predictionStatePosition++){
            predictionStates[predictionStatePosition] = new ClientPredictionState{
                pos = predictionStates[predictionStatePosition].pos + correction,
                timestamp = predictionStates[predictionStatePosition].timestamp
            };
        }
    }

    /// <summary>
    /// The server only flags changes; a client updates latency and then follows either
    /// interpolation or prediction, once a first packet has arrived.
    /// </summary>
    void Update () {
        if (NetworkServer.active) {
            UpdateServer ();
        } else {
            UpdateLatency ();

            if (initialized) {
                if (interpolationMode) {
                    UpdateInterpolation ();
                } else if(predictionMode) {
					UpdateSlowReconciliation();
                    UpdatePrediction ();
                }
            }
        }
    }

    void UpdateServer () { // update
        Vector2 position = new Vector2(transform.position.x, transform.position.y);
        Vector2 scale = new Vector2(transform.localScale.x, transform.localScale.y);
        // Thresholds of 0.01 ignore tiny drift; s_MemoMoving keeps the object dirty while the last
        // serialize saw motion.
        if (s_MemoMoving || Vector2.Distance(s_MemoPosition, position) >= 0.01f || Vector2.Distance(s_MemoScale, scale) >= 0.01f) {
            SetDirtyBit (1);
        }
    }

    void UpdateLatency(){
        // The timer is reset before the 10 ms check, so a sample that is ignored still uses up the
        // interval.
        if(lastGettedServerToClientLatency <= 0 || serverToClientLatencyTimer == null || !serverToClientLatencyTimer.IsDone()){
            return;
        }

        serverToClientLatencyTimer.Reset();

        if(Mathf.Abs(currentServerToClientLatencyMs - lastGettedServerToClientLatency) < 10f){
            return;
        }

        // Weighted average: with a current 100 ms, a new 160 ms and factor 3, the result is (100×2
        // + 160)/3 = 120 ms.
        currentServerToClientLatencyMs = ((currentServerToClientLatencyMs * (serverToClientLatencyFactor - 1)) + lastGettedServerToClientLatency) / serverToClientLatencyFactor;
    }

    void UpdateInterpolation () {		

        var latencyInSecond = Mathf.Floor(currentServerToClientLatencyMs)  / 1000f;

        // With Time.time 10.0, a back time of 0.1 and 80 ms of latency, playback targets 9.82.
        var timeToInterpolate = GetTime() - m_InterpolationBackTime - latencyInSecond; // current time - blackbuffer time - latency

        // We have a window of interpolationBackTime where we basically play
        // By having interpolationBackTime the average ping, you will usually use interpolation.
        // And only if no more data arrives we will use extrapolation

        if (m_BufferedState[0].serverTime > timeToInterpolate) {
            // Interpolate between the two surrounding authoritative states

            for(int i = 0; i < m_TimestampCount; i++){
                // Picks the first slot at or before the target time, or the oldest slot if none is
                // that old, and blends toward its newer neighbour. With lhs at 9.80 and rhs at
                // 9.83, a target of 9.82 gives t ≈ 0.667.
                if(m_BufferedState[i].serverTime <= timeToInterpolate || i == m_TimestampCount-1){
                    // The state one slot newer than the best playback state
                    ServerState rhs = m_BufferedState[Mathf.Max(i-1, 0)];
                    // The best playback state (closest to 100 ms old (default time))
                    ServerState lhs = m_BufferedState[i];

                    // Use the time between the two slots to determine if interpolation is necessary
                    float length = rhs.serverTime - lhs.serverTime;
                    float t = 0.0F;
                    // As the time difference gets closer to 100 ms t gets closer to 1 in
                    // which case rhs is only used
                    if (length > 0.0f) { // Because of floating point precision, denominator cannot be zero
                        t = (timeToInterpolate - lhs.serverTime) / length;
                    }

                    // if t=0 => lhs is used directly
                    Vector2 pos = Vector2.Lerp(lhs.pos, rhs.pos, t);

                    SetPosition(pos);

                    // Velocity is copied from the older state on every interpolated frame,
                    // whatever velocityInterpolationMode is set to.
                    rb.velocity = lhs.velocity;

                    break;
                }
            }
        } else {
            // Use extrapolation
            ServerState latest = m_BufferedState[0];

            // Past the limit the position is left as it is and only the velocity is zeroed.
            double extrapolation = timeToInterpolate - latest.serverTime;
            if (extrapolation < m_ExtrapolationLimit) {
                SetPosition(latest.pos + (latest.velocity * (float)extrapolation));

                if(velocityInterpolationMode){
                    rb.velocity = latest.velocity;
                }
            } else {
                // reset velocity
                rb.velocity = Vector2.zero;
            }
        }

    }

	void UpdatePrediction () {
        // Removes the oldest entry to keep the history at 100 or fewer.
        if(predictionStates.Count >= 100){
            predictionStates.RemoveAt(0);
        }

		ClientPredictionState state;
		state.pos = GetPosition();
		state.timestamp = GetTime();

		if(predictionStates.Count > 2){
			var lastState = predictionStates[predictionStates.Count - 1];
			var previousState = predictionStates[predictionStates.Count - 2];

			// While the object rests, the last entry is overwritten with the new time instead of
			// appended, so idle frames do not fill the history; the first entries are always
			// appended.
			if(previousState.pos == lastState.pos && lastState.pos == GetPosition()){
				// nessun cambiamento di posizione, modifico semplicemente la posizione
				predictionStates[predictionStates.Count - 1] = state;
			}else{
				// si è mosso
				predictionStates.Add(state);
			}
		}else{
			// Solo per i primi pacchetti
			predictionStates.Add(state);
		}
	}

	/// <summary>
	/// Scaled game time in seconds; every local timestamp in this class comes from here, so the
	/// server times and prediction timestamps it is compared with share this clock.
	/// </summary>
	public float GetTime () {
		return Time.time;
	}
}
