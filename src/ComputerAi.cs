/*
 * Steers a computer-controlled player by casting four rays from its position and choosing a turn
 * from the free space they find. The rays point ahead, left, right and back-left, and they stop at
 * live trails and the arena walls. DoComputer is the entry point: it rate-limits decisions per
 * player, then calls CalculateDistances and GetClosestOpponent, which leave their results in
 * instance fields. It then picks either a simple wall-following branch or an active branch that
 * reacts to another player's position and heading. Turns go through m_TurnAction, and each turn
 * made also updates the static per-player m_Diff turn balance and m_AiTime timestamp, which all
 * instances share.
 */
using System;
using UnityEngine;

public class ComputerAi {
    // Direction numbers
    //
    private const int s_Front    = 0;
    private const int s_Left     = 1;
    private const int s_Right    = 2;
    private const int s_BackLeft = 3;
    /// <summary>
    /// s_Max is both the number of ray slots and the number of headings, so s_Max * 2 gives the
    /// eight 45-degree sectors in DoComputerActive, and adding s_Max before % keeps relative
    /// headings non-negative.
    /// </summary>
    private const int s_Max      = 4; 
    /// <summary>
    /// Starting value for every distance, so a ray that hits nothing, or a search with no live
    /// opponent, reads as 10000.
    /// </summary>
    private const float s_FltMax = 10000f;
   
    // Strategy levels description
    private const int s_TurnTimeLevel = 2;
    /// <summary>
    /// s_SaveDiff and s_HopelessT are compared with the t1/t2 intersection parameters in
    /// DoComputerActive, not with distances.
    /// </summary>
    private const float s_SaveDiff    = 0.5f;
    private const float s_HopelessT   = 0.8f;

    /// <summary>
    /// Only entries 0 to 3 are ray-tested in CalculateDistances.
    /// </summary>
    private readonly Segment[] m_Walls;
    /// <summary>
    /// Indexed by the same player numbers as the static m_Diff and m_AiTime arrays.
    /// </summary>
    private readonly PlayerMoto[] m_Players;

    /// <summary>
    /// Current time in milliseconds, set by each DoComputer call; it is static, so every instance
    /// and the default turn action read the latest value.
    /// </summary>
    private static long m_Current;
    /// <summary>
    /// Arena size from the most recently constructed instance; it is static, so a new instance
    /// changes it for all of them.
    /// </summary>
    private static float m_GridSize;

    private readonly Assets.Code.Game.GameProps m_Prefs;

    private readonly Action<PlayerMoto, int> m_TurnAction;

    public ComputerAi(Assets.Code.Game.GameProps prefs, Segment[] walls,
        PlayerMoto[] players, 
        Action<PlayerMoto, int> turnAction) {
            // A null turnAction falls back to PlayerMoto.DoTurn; that lambda reads the static
            // m_Current when it runs, so it passes the time of the DoComputer call that caused the
            // turn.
            if (turnAction != null) m_TurnAction = turnAction;
            else
                m_TurnAction = (p, d) => p.DoTurn(d, m_Current);

            m_Prefs = prefs;
            m_Walls = walls;
            m_Players = players;

            m_GridSize = prefs.Size;
        }

    // Computer AI - distances to walls
    //
    private float m_Front, m_Left, m_Right, m_BackLeft, m_Distance;

    /// <summary>
    /// Minimum milliseconds between AI turns, one entry per level; only index s_TurnTimeLevel (200
    /// ms) is read, both as the gate in DoComputer and in the AiAction clearance threshold.
    /// </summary>
    private static readonly int[] s_MinTurnTime =  
    { 
        600, 400, 200, 100
    };
    
    // Computer AI - wall distances
    //
    private static readonly float[] s_MaxSegLenght = { 0.6f, 0.3f, 0.3f, 0.3f };
    /// <summary>
    /// s_MaxSegLenght and s_Critical are fractions of the arena size, read only at index 3; with
    /// Size 100 they give a 30-unit segment limit and an 8.37-unit front clearance.
    /// </summary>
    private static readonly float[] s_Critical = 
    { 0.2f, 0.08037f, 0.08037f, 0.0837f };
    /// <summary>
    /// Also read only at index 3: s_Spiral caps the net turn balance at ±10, and s_RlDelta sets the
    /// 30-unit left/right comparison in DoComputerSimple.
    /// </summary>
    private static readonly int[] s_Spiral = { 10, 10, 10, 10 };
    private static readonly int[] s_RlDelta = { 0, 10, 20, 30 };

    // Computer AI - persistent increments
    //
    private static readonly int[] m_Diff = new int[Preferences.MaxPlayers];
    /// <summary>
    /// m_Diff (+1 per left turn, -1 per right turn) and m_AiTime (time of the last AI turn in ms)
    /// are static and indexed by player number, so they persist across instances, and a player
    /// index must be below Preferences.MaxPlayers.
    /// </summary>
    private static readonly long[] m_AiTime = new long[Preferences.MaxPlayers];

    /// <summary>
    /// Rows are the 45-degree sector (0-7) that the player occupies around the target's heading;
    /// columns are the relative heading (player minus target, mod 4). Values are AiAction codes: 0
    /// keep going, 1 turn left, 2 turn right.
    /// </summary>
    private static readonly int[,] s_AgressiveAction = {
        { 2, 0, 2, 2}, { 0, 1, 1, 2 }, { 0, 1, 1, 2 }, { 0, 1, 1, 2 }, 
        { 0, 2, 2, 1 }, { 0, 2, 2, 1 }, { 0, 2, 2, 1 }, { 1, 1, 1, 0} };

    /// <summary>
    /// Same layout and codes as s_AgressiveAction, used when the AI chooses to evade.
    /// </summary>
    private static readonly int[,] s_EvasiveAction = { 
        { 1, 1, 2, 2 }, { 1, 1, 2, 0 }, { 1, 1, 2, 0 }, { 1, 1, 2, 0 }, 
        { 2, 0, 1, 1 }, { 2, 0, 1, 1 }, { 2, 0, 1, 1 }, { 2, 2, 1, 1 }  };

    /// <summary>
    /// curTime is in seconds and is stored as milliseconds; a player that turned less than 200 ms
    /// ago does nothing. The active branch is used only when a live opponent is within Manhattan
    /// distance 48 and the front ray is at least that long. For example, front 30 with an opponent
    /// at 20 goes active, while front 10 goes simple.
    /// </summary>
    public void DoComputer(int player, int target, float curTime) {
        m_Current = Convert.ToInt64(curTime * 1000);

        if (m_Current - m_AiTime[player] < s_MinTurnTime[s_TurnTimeLevel])
            return;
        CalculateDistances(player);
        var opponent = GetClosestOpponent(player);
        // The closest opponent only decides which branch runs; the active branch works against the
        // caller's target index, which can be a different player.
        if (opponent == -1 || m_Distance > 48 || m_Front < m_Distance)
            DoComputerSimple(player, target);
        else
            DoComputerActive(player, target);
    }

    /// <summary>
    /// Places the player in a sector around the target's heading and compares how soon each would
    /// reach a common crossing line, then acts from the aggressive or evasive table.
    /// </summary>
    private void DoComputerActive(int plInd, int target) {
        var oppDirection = -1;
        var pos = new Segment();
        var target0 = new Segment();

        pos.VecStart[0] = m_Players[plInd].GetPosX();
        pos.VecStart[1] = m_Players[plInd].GetPosY();
        target0.VecStart[0] = m_Players[target].GetPosX();
        target0.VecStart[1] = m_Players[target].GetPosY();
        // Velocities are unit heading times speed, i.e. displacement per second.
        pos.VecDirection[0] = PlayerMoto.DirsX[m_Players[plInd].Direction] * m_Players[plInd].Speed;
        pos.VecDirection[1] = PlayerMoto.DirsY[m_Players[plInd].Direction] * m_Players[plInd].Speed;
        target0.VecDirection[0] = PlayerMoto.DirsX[m_Players[target].Direction] * m_Players[target].Speed;
        target0.VecDirection[1] = PlayerMoto.DirsY[m_Players[target].Direction] * m_Players[target].Speed;

        // distVec points from the target to this player; its angle to the target's heading, taken
        // over the full circle, locates the player in one of eight sectors.
        var distVec = pos.VecStart - target0.VecStart;
        var distDir = new Vector3(distVec[0], distVec[1], 0);
        var targDir = new Vector3(target0.VecDirection[0],
            target0.VecDirection[1], 0);
        distDir.Normalize();
        targDir.Normalize();
        var vec3 = Vector3.Cross(distDir, targDir);
        vec3.Normalize();
        var d = Vector3.Dot(distDir, targDir);
        // Clamped because rounding can push the dot product of unit vectors slightly outside [-1,
        // 1], where Acos returns NaN.
        if (d < -1f)
            d = -1f;
        else if (d > 1)
            d = 1;
        var angle = Mathf.Acos(d);
        var vec32 = new Vector3(0, 0, 1);
        var dotRes = Vector3.Dot(vec3, vec32);
        // A positive z in the cross product puts the player on the other side of the target's
        // line, so the angle is mirrored into the upper half circle; for example, 60° becomes
        // 300°.
        if (dotRes > 0)
            angle = 2 * Mathf.PI - angle;
        // Each step removes 45°, so the sector is the number of whole 45° steps in the angle: 100°
        // first goes negative on the third step and gives 2. An angle of exactly 2π never goes
        // negative, which leaves -1; -1 matches no case, so nothing is done.
        for (var i = 0; i < s_Max * 2; i++) {
            angle -= Mathf.PI / 4;
            if (angle < 0) {
                oppDirection = i;
                break;
            }
        }
        // longSegment is the target's path; straightSegment starts at the player, runs
        // perpendicular to that path and is scaled by CalcHelper.Length2 of the player's velocity.
        // After Intersect, T1 places the crossing in multiples of the target's velocity and T2 in
        // multiples of the perpendicular, whose sign only tells which side the crossing is on,
        // hence the absolute value.
        var longSegment = new Segment();
        var straightSegment = new Segment();

        longSegment.VecStart = target0.VecStart;
        longSegment.VecDirection = target0.VecDirection;
        straightSegment.VecStart = pos.VecStart;
        straightSegment.VecDirection = CalcHelper.Orthogonal(target0.VecDirection);
        straightSegment.VecDirection.Normalize();
        straightSegment.VecDirection = CalcHelper.Scale(straightSegment.VecDirection, CalcHelper.Length2(pos.VecDirection));
        longSegment.Intersect(straightSegment);
        var t1 = longSegment.T1;
        var t2 = longSegment.T2;
        if (t2 < 0) t2 = -t2;
        // Sectors 0, 1, 6 and 7 are within 90° of straight ahead of the target; sectors 2 to 5
        // fall back to wall-following. The AI acts aggressively when it needs fewer steps to the
        // crossing than the target does, and evades when the target is under s_HopelessT steps
        // from it.
        switch (oppDirection) {
            case 0: // front-left
            case 1: // left-front
            case 6: // right-back
            case 7: // back-right
                if (t2 < t1) AiAggressive(plInd, target, oppDirection);
                else if (t1 < s_HopelessT) AiEvasive(plInd, target, oppDirection);
                else if ((t1 - t2) < s_SaveDiff) AiAggressive(plInd, target, oppDirection);
                else AiEvasive(plInd, target, oppDirection);
                break;

            case 2: // left-back
            case 3: // back-left
            case 4: // left
            case 5: // right
                DoComputerSimple(plInd, target);
                break;
        }
    }

    /// <summary>
    /// Keeps going while the front is clear enough and the current segment is short, or while the
    /// front ray is longer than both side rays; otherwise it turns toward the roomier side. No
    /// branch can move m_Diff past ±10 in the direction it turns, so the balance stays between -10
    /// and 10.
    /// </summary>
    private void DoComputerSimple(int player, int target) {
        var trail = m_Players[player].Trails[m_Players[player].TrailOffset];
        // With Size 100 the player keeps straight while more than 8.37 units are free ahead and
        // the current segment is under 30 units. These early returns leave m_AiTime unchanged, so
        // the next call re-evaluates at once.
        if (m_Front > s_Critical[3] * m_GridSize && 
            trail.Length() < 
            s_MaxSegLenght[3] * m_GridSize)
            return;
        if (m_Front > m_Right && m_Front > m_Left) return;

        // Prefers a left turn when left has more than 30 units, left and right are within 30 of
        // each other, and the diagonal back-left is more open than left.
        if (m_Left > s_RlDelta[3] && 
            Mathf.Abs(m_Right - m_Left) < s_RlDelta[3] && 
            m_BackLeft > m_Left && m_Diff[player] < 
            s_Spiral[3]) {
                m_TurnAction(m_Players[player], PlayerMoto.TurnLeft);
                m_Diff[player]++;
        } else if (m_Right > m_Left && m_Diff[player] > 
            -s_Spiral[3]) {
                m_TurnAction(m_Players[player], PlayerMoto.TurnRight);
                m_Diff[player]--;
        } else if (m_Right < m_Left && m_Diff[player] < 
            s_Spiral[3]) {
                m_TurnAction(m_Players[player], PlayerMoto.TurnLeft);
                m_Diff[player]++;
        } else if (m_Diff[player] > 0) {
            m_TurnAction(m_Players[player], PlayerMoto.TurnRight);
            m_Diff[player]--;
        } else {
            m_TurnAction(m_Players[player], PlayerMoto.TurnLeft);
            m_Diff[player]++;
        }

        // Recording the turn time starts the 200 ms gate in DoComputer.
        m_AiTime[player] = m_Current;
    }

    // Computer AI - identification of the closest opponent and its
    // distance to the AI player
    //
    private int GetClosestOpponent(int player) {
        int closestOpp;
        var vec2 = new Vector3(m_Players[player].GetPosX(),
            m_Players[player].GetPosY(), 0);
        m_Distance = s_FltMax;
        closestOpp = -1;
        for (var i = 0; i < m_Players.Length; i++) {
            if (i == player) continue;
            if (m_Players[i].State != Assets.Code.Game.PlayerStateEnum.Live) continue;
            var vec = new Vector3(m_Players[i].GetPosX(),
                                   m_Players[i].GetPosY(), 0);
            Vector3 diff = vec2 - vec;
            // Manhattan distance |dx| + |dy|; only a strictly smaller value replaces the best, so
            // ties keep the lower index. With no live other player the result is -1 and m_Distance
            // stays 10000.
            var dist = Mathf.Abs(diff[0]) + Mathf.Abs(diff[1]);
            if (dist >= m_Distance) continue;
            m_Distance = dist;
            closestOpp = i;
        }
        return closestOpp;
    }

    // Computer AI - calculation of distances to the walls/obstacles in all directions
    //
    private void CalculateDistances(int player) {
        // Fills m_Front, m_Left, m_Right and m_BackLeft with the nearest hit along each ray,
        // testing every segment of every Live player's trail and then the first four walls. The
        // rays have unit directions, so T1 from Intersect is a distance in world units.
        int i;
        var localDirection = m_Players[player].Direction; // for efficiency
        // Adding TurnLeft mod 4 is the left step that PlayerMoto.DoTurn takes, and it never goes
        // negative.
        var dirLeft = (localDirection + PlayerMoto.TurnLeft) % 4; // for efficiency
        var dirRight = (localDirection + PlayerMoto.TurnRight) % 4; // for efficiency
        Segment[] relDirection = new Segment[s_Max];
        var rayLength = new float[s_Max];
        var reach = new float[s_Max];

        Vector3 vec;
        var pos = new Vector3(m_Players[player].GetPosX(),
            m_Players[player].GetPosY(), 0);

        for (i = 0; i < s_Max; i++)
            relDirection[i] = new Segment { VecStart = pos };

        relDirection[s_Front].VecDirection[0] = PlayerMoto.DirsX[localDirection];
        relDirection[s_Front].VecDirection[1] = PlayerMoto.DirsY[localDirection];
        relDirection[s_Left].VecDirection[0] = PlayerMoto.DirsX[dirLeft];
        relDirection[s_Left].VecDirection[1] = PlayerMoto.DirsY[dirLeft];
        relDirection[s_Right].VecDirection[0] = PlayerMoto.DirsX[dirRight];
        relDirection[s_Right].VecDirection[1] = PlayerMoto.DirsY[dirRight];
        // Back-left is the left unit vector minus the forward one, normalised to a diagonal. For
        // heading 0, front is (0,-1) and left is (1,0), so the ray is (1,1) scaled to about
        // (0.707, 0.707).
        relDirection[s_BackLeft].VecDirection[0] = PlayerMoto.DirsX[dirLeft] - PlayerMoto.DirsX[localDirection];
        relDirection[s_BackLeft].VecDirection[1] = PlayerMoto.DirsY[dirLeft] - PlayerMoto.DirsY[localDirection];
        relDirection[s_BackLeft].VecDirection = CalcHelper.Normalise2(relDirection[s_BackLeft].VecDirection);

        m_Front = s_FltMax;
        m_Left = s_FltMax;
        m_Right = s_FltMax;
        m_BackLeft = s_FltMax;
        for (i = 0; i < m_Players.Length; i++) {
            var trail = m_Players[i].Trails;
            if (m_Players[i].State != Assets.Code.Game.PlayerStateEnum.Live) continue;
            // On the player's own trail the loop stops before the current segment, which ends at
            // the rays' origin.
            for (var j = 0; j < m_Players[i].TrailOffset + 1; j++) {
                if (i == player && j == m_Players[i].TrailOffset) break;
                vec = relDirection[s_Front].Intersect(trail[j]);
                // A zero vector from Intersect counts as no crossing. A hit is kept only if it
                // lies ahead of the origin (T1 > 0), falls within the obstacle segment (T2 in [0,
                // 1]) and is closer than the best so far.
                if (vec != Vector3.zero) {
                    rayLength[s_Front] = relDirection[s_Front].T1;
                    reach[s_Front] = relDirection[s_Front].T2;
                    if (rayLength[s_Front] > 0 && rayLength[s_Front] < m_Front && 
                        reach[s_Front] >= 0 && reach[s_Front] <= 1) {
                            m_Front = rayLength[s_Front];
                    }
                }
                vec = relDirection[s_Left].Intersect(trail[j]);
                if (vec != Vector3.zero) {
                    rayLength[s_Left] = relDirection[s_Left].T1;
                    reach[s_Left] = relDirection[s_Left].T2;
                    if (rayLength[s_Left] > 0 && rayLength[s_Left] < m_Left && 
                        reach[s_Left] >= 0 && reach[s_Left] <= 1) {
                            m_Left = rayLength[s_Left];
                    }
                }
                vec = relDirection[s_Right].Intersect(trail[j]);
                if (vec != Vector3.zero) {
                    rayLength[s_Right] = relDirection[s_Right].T1;
                    reach[s_Right] = relDirection[s_Right].T2;
                    if (rayLength[s_Right] > 0 && rayLength[s_Right] < m_Right && 
                        reach[s_Right] >= 0 && reach[s_Right] <= 1) {
                            m_Right = rayLength[s_Right];
                    }
                }
                vec = relDirection[s_BackLeft].Intersect(trail[j]);
                if (vec != Vector3.zero) {
                    rayLength[s_BackLeft] = relDirection[s_BackLeft].T1;
                    reach[s_BackLeft] = relDirection[s_BackLeft].T2;
                    if (rayLength[s_BackLeft] > 0 && 
                        rayLength[s_BackLeft] < m_BackLeft && 
                        reach[s_BackLeft] >= 0 && 
                        reach[s_BackLeft] <= 1) {
                            m_BackLeft = rayLength[s_BackLeft];
                    }
                }
            } //// endfor j
        } //// endfor i 

        // Only walls 0 to 3 are tested, with the same acceptance rules; a direction with no hit
        // keeps 10000.
        for (i = 0; i < 4; i++) {
            vec = relDirection[s_Front].Intersect(m_Walls[i]);
            if (vec != Vector3.zero) {
                rayLength[s_Front] = relDirection[s_Front].T1;
                reach[s_Front] = relDirection[s_Front].T2;
                if (rayLength[s_Front] > 0 && 
                    rayLength[s_Front] < m_Front && 
                    reach[s_Front] >= 0 && reach[s_Front] <= 1) {
                        m_Front = rayLength[s_Front];
                }
            }
            vec = relDirection[s_Left].Intersect(m_Walls[i]);
            if (vec != Vector3.zero) {
                rayLength[s_Left] = relDirection[s_Left].T1;
                reach[s_Left] = relDirection[s_Left].T2;
                if (rayLength[s_Left] > 0 && rayLength[s_Left] < m_Left && 
                    reach[s_Left] >= 0 && reach[s_Left] <= 1) {
                        m_Left = rayLength[s_Left];
                }
            }
            vec = relDirection[s_Right].Intersect(m_Walls[i]);
            if (vec != Vector3.zero) {
                rayLength[s_Right] = relDirection[s_Right].T1;
                reach[s_Right] = relDirection[s_Right].T2;
                if (rayLength[s_Right] > 0 && rayLength[s_Right] < m_Right && 
                    reach[s_Right] >= 0 && reach[s_Right] <= 1) {
                        m_Right = rayLength[s_Right];
                }
            }
            vec = relDirection[s_BackLeft].Intersect(m_Walls[i]);
            if (vec != Vector3.zero) {
                rayLength[s_BackLeft] = relDirection[s_BackLeft].T1;
                reach[s_BackLeft] = relDirection[s_BackLeft].T2;
                if (rayLength[s_BackLeft] > 0 && 
                    rayLength[s_BackLeft] < m_BackLeft && 
                    reach[s_BackLeft] >= 0 && reach[s_BackLeft] <= 1) {
                        m_BackLeft = rayLength[s_BackLeft];
                }
            }
        }
    } //// endfor CalculateDistances

    // Computer AI - execution of the decision made
    //
    private void AiAction(int action, int player) {
        // A turn happens only if the chosen side has more clearance than the distance covered in
        // 200 ms plus 20 units; with Speed 50 that is 50 * 200 / 1000 + 20 = 30. Action 0, a
        // blocked side or any other code leaves m_AiTime unchanged.
        var threshold = s_MinTurnTime[s_TurnTimeLevel] * 
                        m_Players[player].Speed / 1000;
        threshold += 20; // added; it's decision time meanwhile  

        switch (action) {
            case 0: /* do nothing */
                break;
            case 1:
                if (m_Left > threshold) { // turn left
                    m_TurnAction(m_Players[player], PlayerMoto.TurnLeft);
                    m_Diff[player]++;
                    m_AiTime[player] = m_Current;
                }
                break;
            case 2:
                if (m_Right > threshold) { // turn right
                    m_TurnAction(m_Players[player], PlayerMoto.TurnRight);
                    m_Diff[player]--;
                    m_AiTime[player] = m_Current;
                }
                break;
        }
                
    }

    private void AiAggressive(int player, int target, int location) {
        // Relative heading of the player against the target, in 0..3; adding s_Max keeps it
        // non-negative before %. For example, heading 1 against 3 gives (4 + 1 - 3) % 4 = 2, and
        // sector 0 of the aggressive table then gives 2, a right turn.
        var pDirection = (s_Max + m_Players[player].Direction - 
            m_Players[target].Direction) % s_Max;
        AiAction(s_AgressiveAction[location, pDirection], player);
    }

    private void AiEvasive(int player, int target, int location) {
        // Same relative heading as in AiAggressive; for example, equal headings in sector 0 give
        // column 0 and the evasive action 1, a left turn.
        var pDirection = (s_Max + m_Players[player].Direction - 
            m_Players[target].Direction) % s_Max;
        AiAction(s_EvasiveAction[location, pDirection], player);
    }
}
