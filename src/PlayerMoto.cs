/*
 * Holds one player's motion and trail state: heading, speed, colour, life state, and a trail
 * stored as a list of segments. The last segment, at TrailOffset, grows as the player moves, and
 * its end is the current position. DoMovement extends that segment by frame time and can run crash
 * tests, and ProcessSpeed raises speed near parallel walls or trails. After Crash, ProcessDie runs
 * the Dying countdown and ComputeHeight lowers the trail. DoTurn freezes the current segment by
 * starting a new one, while DoCycleRotation and GetDirAngle turn the last heading change into yaw
 * and roll over TurnLenght time units.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Assets.Code.Game;

using Random = System.Random;
using ServerPlayerData = Assets.ServerInGameMessage.ServerPlayerData;

public class PlayerMoto {
    // ReSharper disable once InconsistentNaming
    private static readonly Random s_Rand;
    private static readonly bool[] ColourTaken = new bool[6];

    /// <summary>
    /// Within this distance of a parallel wall or trail segment, ProcessSpeed accelerates.
    /// </summary>
    private const float s_DistanceAccelerate = 6f;

    static PlayerMoto() {
        s_Rand = new Random();
    }

    /// <summary>
    /// Start positions as fractions of the arena size, one row per player number 0..5;
    /// InitPlayerServer maps them to coordinates centred on the origin.
    /// </summary>
    private static readonly float[,] s_StartPos = {
        { 0.55f, 0.251f }, { 0.755f, 0.52f }, { 0.54f, 0.43f },
        { 0.253f, 0.54f }, { 0.252f, 0.255f }, { 0.651f, 0.356f }
    };

    /// <summary>
    /// RGBA rows indexed by PlayerColourIndex; s_ColourAlpha holds similar hues at 0.6 alpha.
    /// </summary>
    private static readonly float[,] s_ColourDiffuse =
        {
            {0f, 0.1f, 0.9f, 1f },      // blue
            {1f, 0.55f, 0.14f, 1f },    // orange
            {0.75f, 0.02f, 0.02f, 1f }, // red
            {0.8f, 0.8f, 0.8f, 1f },    // white
            {0.12f, 0.75f, 0f, 1f},     // green
            {0.75f, 0f, 0.35f, 1f}      // pink
        };

    private static readonly float[,] s_ColourAlpha =
        {
            {0f, 0.1f, 0.9f, 0.6f },    // blue
            {1f, 0.85f, 0.14f, 0.6f },  // orange
            {0.75f, 0.02f, 0.02f, 0.6f },// red
            {0.7f, 0.7f, 0.7f, 0.6f },  // white
            {0.12f, 0.7f, 0f, 0.6f},    // green
            {0.72f, 0f, 0.3f, 0.6f}     // pink
        };

    /// <summary>
    /// Yaw in degrees for headings 0..3. Entries 4 and 5 repeat headings 2 and 3 shifted by a full
    /// turn, so GetDirAngle can interpolate 2→3 and 3→2 over 90° instead of 270°.
    /// </summary>
    public static float[] DirAngles= { 0, -90, -180, 90, 180, -270 };
    /// <summary>
    /// Unit step per heading: 0 is (0,-1), 1 is (-1,0), 2 is (0,1), 3 is (1,0).
    /// </summary>
    public static float[] DirsX = { 0, -1, 0, 1 };
    public static float[] DirsY = { -1, 0, 1, 0 };

    /// <summary>
    /// TurnLeft and TurnRight are added to the heading mod 4, so a right turn steps 0→1→2→3→0 and a
    /// left turn subtracts one. TurnLenght is the turn animation span, in the same units as the
    /// time passed to DoTurn.
    /// </summary>
    public static int TurnLeft = 3, TurnRight = 1, TurnLenght = 300;

    public float TrailHeight { get; set; }

    /// <summary>
    /// Index of the current, growing segment in Trails; DoTurn appends a segment and increments
    /// this together.
    /// </summary>
    public int TrailOffset { get; set; }

    public static float MaxTrailHeight = 3.5f;

    private readonly int m_PlayerNumber;

    public List<Segment> Trails = new List<Segment>();

    public PlayerStateEnum State = PlayerStateEnum.Live;

    public float DieTimer = 3.0f;

    public void ProcessDie()
    {
        // After Crash, counts DieTimer down by frame time; once it falls below zero the state
        // becomes Die, about 3 seconds later with the default.
        if (State == PlayerStateEnum.Dying)
        {
            DieTimer -= Time.deltaTime;
            if (DieTimer < 0)
            {
                State = PlayerStateEnum.Die;
            }
        }
    }

    private readonly GameProps m_Prefs;
    private int m_LastDirection;
    /// <summary>
    /// Time of the last heading change, read by DoCycleRotation.
    /// </summary>
    private float m_TurnTime;

    public Vector3 RotationN;
    public Vector3 RotationY;

    public int Direction;

    public bool IsBot;
    public bool IsAccelerate;

    public int PlayerColourIndex;

    public float Speed;

    public string Name;

    public int Id; 

    /// <summary>
    /// Returns a new copy of the row, so callers may modify it.
    /// </summary>
    public float[] GetColorAlpha() {
        var temp = new float[4]; 
        for (var i = 0; i < 4; i++)
            temp[i] = s_ColourAlpha[PlayerColourIndex, i];
        return temp;
    }

    public float[] GetColorDiffuse() {
        var temp = new float[4];
        for (var i = 0; i < 4; i++)
            temp[i] = s_ColourDiffuse[PlayerColourIndex, i];
        return temp;
    }

    /// <summary>
    /// The position is the end of the current segment: its start plus its accumulated direction.
    /// </summary>
    public float GetPosX() {
        return Trails[TrailOffset].VecStart[0] + 
               Trails[TrailOffset].VecDirection[0];
    }

    public float GetPosY() {
        return Trails[TrailOffset].VecStart[1] + 
               Trails[TrailOffset].VecDirection[1];
    }

    public PlayerMoto(GameProps prefs, int pNum, int id)
    {
        Id = id;
        m_Prefs = prefs;
        m_PlayerNumber = pNum;
        InitPlayerServer();
    }

    public PlayerMoto(GameProps prefs, int pNum, ServerPlayerData netData)
    {
        Id = netData.Id;
        m_Prefs = prefs;
        m_PlayerNumber = pNum;
        InitPlayerClient(netData);
    }

    private void InitPlayerServer() {
        // A random heading 0..3 from the shared generator.
        Direction = s_Rand.Next(4);
        m_LastDirection = Direction;
        Speed = m_Prefs.Speed;
        TrailHeight = MaxTrailHeight;
        var size = m_Prefs.Size;

        Trails.Add(new Segment());
        TrailOffset = 0;
        // For example, Size 100 and player 0 give (0.55 * 100 - 50, 0.251 * 100 - 50) = (5,
        // -24.9).
        Trails[TrailOffset].VecStart[0] =
            s_StartPos[m_PlayerNumber, 0] * size - size / 2;
        Trails[TrailOffset].VecStart[1] =
            s_StartPos[m_PlayerNumber, 1] * size - size / 2;
        Trails[TrailOffset].VecDirection[0] = 0;
        Trails[TrailOffset].VecDirection[1] = 0;

        TakeColour();
    }

    private void TakeColour() {
        // The colour index equals the player number, so it shares the 0..5 range of s_StartPos.
        PlayerColourIndex = m_PlayerNumber;
    }

    private void InitPlayerClient(ServerPlayerData netData)
    {
        Direction = netData.Direction;
        m_LastDirection = Direction;
        Speed = m_Prefs.Speed;
        TrailHeight = MaxTrailHeight;

        Trails.Add(new Segment());
        TrailOffset = 0;
        // Only the first reported position is used as the trail start.
        Trails[TrailOffset].VecStart[0] = netData.Positions[0].X;
        Trails[TrailOffset].VecStart[1] = netData.Positions[0].Y;
        Trails[TrailOffset].VecDirection[0] = 0;
        Trails[TrailOffset].VecDirection[1] = 0;

        PlayerColourIndex = netData.ColorIndex;
    }

    /// <summary>
    /// Finds the smallest gap from the current segment to any parallel wall or trail segment,
    /// including dead players' trails and the player's own earlier segments; the player's own
    /// current segment is skipped by the reference check in GetDist.
    /// </summary>
    public void ProcessSpeed(Segment[] walls, PlayerMoto[] players) {
        float minDist = float.MaxValue;
        foreach (var wall in walls) {
            var distToWall = GetDist(wall, Trails[TrailOffset]);
            if (distToWall < minDist)
                minDist = distToWall;
        }
        foreach (var player in players) {
            for (var j = 0; j <= player.TrailOffset; j++) {
                var trail = player.Trails[j];
                var distToTrail = GetDist(trail, Trails[TrailOffset]);
                if (distToTrail < minDist)
                    minDist = distToTrail;
            }
        }

        // IsAccelerate is updated even when the player is not Live, but Speed only changes for
        // Live players.
        IsAccelerate = minDist < s_DistanceAccelerate;

        if (State != PlayerStateEnum.Live)
            return;
        // Speed moves at 15 per second toward twice the base speed, or back down to the base.
        // Because the check comes before the step, speed can overshoot by up to one frame's step;
        // with base 20 it grows until it passes 40.
        if (IsAccelerate) {
            if (Speed <= m_Prefs.Speed * 2)
                Speed += Time.deltaTime * 15;
        }
        else
        {
            if (Speed >= m_Prefs.Speed)
                Speed -= Time.deltaTime * 15;
        }
    }

    /// <summary>
    /// Only parallel pairs give a distance: both vertical (no x change) or both horizontal. The
    /// perpendicular gap is returned when the source's end lies strictly inside the wall's span;
    /// for example, a vertical wall at x 10 from y 0 to 20 and a vertical source at x 4 ending at y
    /// 5 give 6. A zero-length segment passes both parallel tests.
    /// </summary>
    private static float GetDist(Segment wall, Segment source) {
        if (wall == source)
            return float.MaxValue;
        if (wall.VecDirection[0] == 0 && source.VecDirection[0] == 0) {
            var sourceEnd = source.VecStart + source.VecDirection;
            var wallFrom = Mathf.Min(wall.VecStart[1],
                wall.VecStart[1] + wall.VecDirection[1]);
            var wallTo = Mathf.Max(wall.VecStart[1],
                wall.VecStart[1] + wall.VecDirection[1]);
            if (wallFrom < sourceEnd[1] && sourceEnd[1] < wallTo)
                return Mathf.Abs(wall.VecStart[0] - source.VecStart[0]);
        }
        if (wall.VecDirection[1] == 0 && source.VecDirection[1] == 0) {
            var sourceEnd = source.VecStart + source.VecDirection;
            var wallFrom = Mathf.Min(wall.VecStart[0],
                wall.VecStart[0] + wall.VecDirection[0]);
            var wallTo = Mathf.Max(wall.VecStart[0],
                wall.VecStart[0] + wall.VecDirection[0]);
            if (wallFrom < sourceEnd[0] && sourceEnd[0] < wallTo)
                return Mathf.Abs(wall.VecStart[1] - source.VecStart[1]);
        }
        return float.MaxValue;
    }

    public void DoMovement(Segment[] walls, PlayerMoto[] players, bool doCrashTest) {
        float curTime = Time.deltaTime;
        if (State == PlayerStateEnum.Live)
        {
            // Distance covered this frame; for example, 0.02 s at Speed 20 extends the segment by
            // 0.4 in the heading direction.
            float deltaT = curTime * Speed;
            Trails[TrailOffset].VecDirection[0] += 
                (deltaT * DirsX [Direction]);
            Trails[TrailOffset].VecDirection[1] += 
                (deltaT * DirsY [Direction]);

            if (doCrashTest)
            {
                DoCrashTestWalls(walls);
                DoCrashTestPlayer(players);
            }
        }
    }

    public void ComputeHeight(float dt) {
        // The trail sinks by MaxTrailHeight per second while Dying, so it is gone in about a
        // second; since the check precedes the step, it can end slightly below zero.
        if (State == PlayerStateEnum.Dying && TrailHeight > 0)
            TrailHeight -= dt * MaxTrailHeight;
    }

    private void DoCrashTestWalls(Segment[] walls) {
        var trail = Trails[TrailOffset];
        //
        // wall collision
        //
        for (var k = 0; k < 4; k++) {
            // A hit needs both parameters in [0, 1), meaning the crossing lies on the current
            // segment and on the wall.
            var vec = trail.Intersect(walls[k]);

            if (vec == Vector3.zero || 
                !(trail.T1 >= 0 && trail.T1 < 1 && 
                trail.T2 >= 0 && trail.T2 < 1))
            {
                continue;
            }

            Crash();
            break;
        }
    }

    public void Crash()
    {
        // Leaving Live stops movement, crash tests and speed changes, and starts the ProcessDie
        // countdown and ComputeHeight sinking.
        Speed = 0;
        State = PlayerStateEnum.Dying;
    }

    private void DoCrashTestPlayer(PlayerMoto[] players) {
        var trail = Trails[TrailOffset];
        //
        // player collision
        //
        for (var i = 0; i < players.Length; i++) {
            // Trails of players that are not Live are ignored here, unlike in ProcessSpeed.
            if (players[i].State != PlayerStateEnum.Live) continue;
            for (var j = 0; j < players[i].TrailOffset + 1; j++) {
                // On its own trail the player skips the current segment and the one before it,
                // because the previous segment meets the current one at the turn point; with
                // TrailOffset 3 only segments 0 and 1 are tested.
                if (players[i] == this && j >= TrailOffset - 1) break;
                var trail2 = players[i].Trails[j];

                var vec = trail.Intersect(trail2);

                if (vec == Vector3.zero || 
                    !(trail.T1 >= 0 && trail.T1 < 1 && 
                    trail.T2 >= 0 && trail.T2 < 1))
                {
                    continue;
                }

                Crash();
                break;
            }
        }
    } //// endof DoCrashTestPlayer

    /// <summary>
    /// Freezes the current segment by starting a new zero-length one at the current position, then
    /// applies a relative turn; for example, heading 0 with TurnLeft becomes (0 + 3) % 4 = 3.
    /// </summary>
    public void DoTurn(int direction, long currentTime) {
        var xPos = GetPosX();
        var yPos = GetPosY();

        TrailOffset++;
        Trails.Add(new Segment());
        Trails[TrailOffset].VecStart[0] = xPos;
        Trails[TrailOffset].VecStart[1] = yPos;
        Trails[TrailOffset].VecDirection[0] = 0;
        Trails[TrailOffset].VecDirection[1] = 0;

        m_LastDirection = Direction;
        Direction = (Direction + direction) % 4;
        m_TurnTime = currentTime;
    }

    /// <summary>
    /// Sets an absolute heading without starting a new segment, so later movement keeps extending
    /// the current one.
    /// </summary>
    public void DoTurnClient(int newDirection, long currentTime) {
        m_LastDirection = Direction;
        Direction = newDirection;
        m_TurnTime = currentTime;
    }

    /// <summary>
    /// curTime must use the same units as the time given to the turn methods, since the difference
    /// is compared with TurnLenght.
    /// </summary>
    public void DoCycleRotation(float curTime)
    {
        float timeDiff = curTime - m_TurnTime;

        float dir = 1;
        float dirAngle = GetDirAngle(timeDiff);

        RotationY = new Vector3(0, -dirAngle, 0);

        // For one-step turns these tests give -1 for exactly the four left turns 1→0, 2→1, 3→2 and
        // 0→3, so left and right turns roll opposite ways.
        if (timeDiff < TurnLenght && m_LastDirection != Direction)
        {
            if (Direction < m_LastDirection && m_LastDirection != 3)
            {
                dir = -1;
            }
            else if (m_LastDirection == 3 && Direction == 2 || 
                     m_LastDirection == 0 && Direction == 3)
            {
                dir = -1;
            }

            // Roll follows a half sine over TurnLenght, peaking at 25 when timeDiff is 150.
            float roll = Mathf.Sin((timeDiff) * Mathf.PI / TurnLenght) * 25;

            RotationN = new Vector3(0, 0, dir * -1 * roll);
        }
    }

    /// <summary>
    /// Blends the previous yaw linearly into the new one over TurnLenght, then holds the new yaw.
    /// For 2→3 the substitute index 4 gives 180 to 90, so at time 150 the result is (150 * 180 +
    /// 150 * 90) / 300 = 135.
    /// </summary>
    private float GetDirAngle(float time)
    {
        float result;
        if (time < TurnLenght) 
        {
            int lastDir = m_LastDirection;
            if (Direction == 3 && lastDir == 2) lastDir = 4;
            if (Direction == 2 && lastDir == 3) lastDir = 5;
            result = ((TurnLenght - time) * DirAngles[lastDir] + 
                      time * DirAngles[Direction]) / TurnLenght;
        }
        else
        {
            result = DirAngles[Direction];
        }

        return result;
    }
}
