/*
 * Runs the client side of a networked match in which riders move over a square arena and leave
 * trails behind them. Start registers handlers for two server messages. ProcessPrepare builds the
 * arena and shows the countdown. ProcessInGame builds the riders with InitGame and then applies
 * each newer snapshot to the PlayerMoto models. Between snapshots, Update advances every rider
 * locally each frame and moves its GameObject, explosion, camera and trail mesh to match.
 * m_GameState gates all of this: Update and OnGUI do nothing unless the client is playing or
 * spectating.
 */
using System;
using System.Linq;
using Assets.Code.Game;
using Assets.Code.Helpers;
using Assets.Code.Messages;
using Assets.Code.Messages.Impl;
using UnityEngine;

namespace Assets
{
    public class ClientGameState : MonoBehaviour
    {
        /// <summary>
        /// Base distance from the camera to the followed rider; ProcessCamSpeed scales the live
        /// radius from this value.
        /// </summary>
        private const float s_CamRadius = 40.0f;
        private const float s_CamH = 16.0f;
        /// <summary>
        /// Base field of view, which ProcessCamSpeed narrows as the followed rider speeds up.
        /// </summary>
        private const float s_Fov = 60.0f;
        /// <summary>
        /// Engine-loop volume for the rider the camera follows; every other rider's loop plays at
        /// full volume 1.
        /// </summary>
        private const float s_SoundMotoKoef = 0.5f;
        private const float s_SoundCrashKoef = 0.8f;
        private const int s_TexWallsScale = 2;
        /// <summary>
        /// PlayerPrefs key where 0 means sound is on, so a missing key, which GetInt reads as 0,
        /// also enables sound.
        /// </summary>
        private const string s_KeySound = "KeySound";

        private bool m_IsSound;
        /// <summary>
        /// Number of the last server message applied; ProcessInGame drops any in-game message
        /// numbered lower than this.
        /// </summary>
        private int m_MsgCounter;
        /// <summary>
        /// Time.time of the previous Update, used to get the elapsed seconds passed to
        /// ComputeHeight.
        /// </summary>
        private float m_LastTime;
        private int m_AiCount;

        /// <summary>
        /// m_Players, m_PlayerObjs, m_TrailObjs and m_Expls are parallel arrays indexed by the
        /// rider's position in the server message.
        /// </summary>
        private PlayerMoto[] m_Players;
        private GameObject[] m_PlayerObjs;

        
        private GameObject[] m_TrailObjs;
        private GameObject[] m_WallsObjs;
        private GameObject m_FloorObj;
        private GameObject[] m_Expls;

        private float m_CamRadius = s_CamRadius;
        private float m_CamH = s_CamH;
        /// <summary>
        /// Rider followed while the own rider is absent or dead; -1 means none has been chosen yet.
        /// </summary>
        private int m_PartCameraIndex = -1;
        /// <summary>
        /// Cached index of the local player in m_Players, or -1 while unresolved, absent or
        /// spectating.
        /// </summary>
        private int m_OwnPlayerInd = -1;

        public PhotonMy PhotonMy;
        public Material MaterialDs;
        public GameObject MotoPrefab;
        public Material WallsMat;
        public Material FloorMat;

        public AudioClip SoundMoto;
        public AudioClip SoundCrash;
        
        /// <summary>
        /// Four arena boundary segments shared by every rider's movement and speed checks; cleared
        /// only by a full DestroyLevel.
        /// </summary>
        public static Segment[] Walls;
        private ClientStateEnum m_GameState;
        private GameProps m_Prefs;

        /// <summary>
        /// Fetched lazily from PhotonMy; CreateLevel nulls the cache so a new level reads fresh
        /// props.
        /// </summary>
        private GameProps Prefs
        {
            get { return m_Prefs ?? (m_Prefs = PhotonMy.GetGameProps()); }
        }

        /// <summary>
        /// Finds the local player by matching its ID in PhotonMy's player list. An index that falls
        /// outside m_Players counts as not playing. While not found, the lookup repeats on every
        /// access, and in Spec the result is always -1.
        /// </summary>
        private int OwnPlayerInd
        {
            get
            {
                if (m_OwnPlayerInd < 0)
                {
                    m_OwnPlayerInd = Array.FindIndex(PhotonMy.GetPlayers(), p => p.ID == PhotonMy.GetOwnPlayer().ID);
                    if (m_OwnPlayerInd >= m_Players.Length)
                    {
                        m_OwnPlayerInd = -1;
                    }
                }
                if (m_GameState == ClientStateEnum.Spec)
                {
                    m_OwnPlayerInd = -1;
                }
                return m_OwnPlayerInd;
            }
        }

        /// <summary>
        /// Drops the whole level, arena included, and stops frame processing by leaving the in-game
        /// states.
        /// </summary>
        public void LeaveMatch()
        {
            m_GameState = ClientStateEnum.NotInGame;
            DestroyLevel(true);
        }
        

        /// <summary>
        /// Rebuilds the rider models, moto objects, engine audio and trail objects from the
        /// message's player list. Each rider's index i in msg.Players becomes its index everywhere
        /// else.
        /// </summary>
        public void InitGame(ServerInGameMessage msg)
        {
            m_MsgCounter = 0;
            m_IsSound = PlayerPrefs.GetInt(s_KeySound) == 0;
            m_PartCameraIndex = -1;
            // Forces OwnPlayerInd to resolve again against the new m_Players.
            m_OwnPlayerInd = -1;

            var plLen = msg.Players.Length;

            m_Players = new PlayerMoto[plLen];
            m_PlayerObjs = new GameObject[plLen];
            m_TrailObjs = new GameObject[plLen];


            for (var i = 0; i < plLen; i++)
            {
                m_Players[i] = new PlayerMoto(Prefs, i, msg.Players[i]) {Name = msg.Players[i].Name};

                m_PlayerObjs[i] = Instantiate(MotoPrefab);

                // OwnPlayerInd works here because m_Players is already allocated at full length
                // before the loop fills it.
                InitAudio(m_PlayerObjs[i], i == OwnPlayerInd);

                SetMotoColor(m_PlayerObjs[i], m_Players[i]);

                if (m_TrailObjs[i] == null)
                {
                    m_TrailObjs[i] = new GameObject("Trail", typeof(MeshFilter), typeof(MeshRenderer));
                    
                    // Trails use MaterialDs tinted with the rider's own diffuse colour.
                    SetPlObjColour(m_TrailObjs[i], m_Players[i], MaterialDs);
                }
            }

            CreateAi();
        }

        /// <summary>
        /// Adds a looping, fully 3D engine source with a 30-unit minimum distance. With sound off
        /// no AudioSource is added, which is why every later AudioSource access first checks
        /// m_IsSound.
        /// </summary>
        private void InitAudio(GameObject pl, bool isOwn)
        {
            if (!m_IsSound)
            {
                return;
            }

            pl.AddComponent<AudioSource>();

            pl.GetComponent<AudioSource>().loop = true;
            pl.GetComponent<AudioSource>().clip = SoundMoto;
            pl.GetComponent<AudioSource>().spatialBlend = 1.0F;
            pl.GetComponent<AudioSource>().minDistance = 30;

            if (isOwn)
            {
                pl.GetComponent<AudioSource>().volume = s_SoundMotoKoef;
            }

            pl.GetComponent<AudioSource>().Play();
        }

        private void CreateAi()
        {
        }
        
        

        /// <summary>
        /// Each row gives a wall's start point and its direction as fractions of the unit square.
        /// InitWalls scales them by Size and shifts them by -Size/2 so the arena is centred on the
        /// origin. With Size 100, row 1 gives start (50,-50) and direction (0,100), the edge from z
        /// -50 to 50.
        /// </summary>
        private void InitWalls()
        {
            var walls = new[,]
            {
                {0.0f, 0.0f, 1.0f, 0.0f},
                {1.0f, 0.0f, 0.0f, 1.0f},
                {1.0f, 1.0f, -1.0f, 0.0f},
                {0.0f, 1.0f, 0.0f, -1.0f},
            };

            float sizeX = Prefs.Size;
            float sizeZ = Prefs.Size;
            Walls = new Segment[4];
            for (var i = 0; i < 4; i++)
            {
                Walls[i] = new Segment();
                Walls[i].VecStart[0] = walls[i, 0] * sizeX - sizeX/2;
                Walls[i].VecStart[1] = walls[i, 1] * sizeZ - sizeZ/2;
                Walls[i].VecDirection[0] = walls[i, 2] * sizeX;
                Walls[i].VecDirection[1] = walls[i, 3] * sizeZ;
            }
        }

        /// <summary>
        /// Builds a Size by Size floor at y = -1 and four walls 20 units high, one on each edge,
        /// then tints them all with the level colour.
        /// </summary>
        private void CreateLevel()
        {
            m_Prefs = null;
            InitWalls();
            var Size = Prefs.Size;
            m_FloorObj = MeshHelper.CreatePlane(new Vector3(-Size/2, -1, -Size/2),
                                                new Vector3(Size, 0, 0),
                                                new Vector3(0, 0, Size), FloorMat);

            // The floor texture repeats once per 10 units, so Size 100 gives a scale of 10.
            var scale = Size/10.0f;
            m_FloorObj.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(scale, scale));

            m_WallsObjs = new GameObject[4];
            m_WallsObjs[0] = MeshHelper.CreatePlane(new Vector3(-Size / 2, -1, Size / 2),
                                                    new Vector3(Size, 0, 0),
                                                    new Vector3(0, 20, 0), WallsMat);

            m_WallsObjs[1] = MeshHelper.CreatePlane(new Vector3(Size / 2, -1, -Size / 2),
                                                    new Vector3(-Size, 0, 0),
                                                    new Vector3(0, 20, 0), WallsMat);

            m_WallsObjs[2] = MeshHelper.CreatePlane(new Vector3(Size / 2, -1, Size / 2),
                                                    new Vector3(0, 0, -Size),
                                                    new Vector3(0, 20, 0), WallsMat);

            m_WallsObjs[3] = MeshHelper.CreatePlane(new Vector3(-Size / 2, -1, -Size / 2),
                                                    new Vector3(0, 0, Size),
                                                    new Vector3(0, 20, 0), WallsMat);

            foreach (var mWallsObj in m_WallsObjs)
            {
                mWallsObj.GetComponent<MeshRenderer>().material = WallsMat;
                // Wall texture repeats horizontally Size/40 times, for example 2.5 times along
                // each wall when Size is 100.
                var koef = (Size)/(s_CamRadius);
                mWallsObj.GetComponent<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(koef, 1));

            }
            
            SetLevelColor();
        }

        /// <summary>
        /// Gives the floor and all four walls the same colour, so CreateLevel must have built them
        /// first.
        /// </summary>
        private void SetLevelColor()
        {
            var tmpColor = PhotonMy.GetLevelColor();
            m_FloorObj.GetComponent<MeshRenderer>().material.color = tmpColor;
            foreach (var mWallsObj in m_WallsObjs)
            {
                mWallsObj.GetComponent<MeshRenderer>().material.color = tmpColor;
            }
        }

        /// <summary>
        /// With isFull false, DestroyLevel keeps the arena, the static Walls and the game state and
        /// removes only riders, trails and explosions; ProcessInGame uses this between rounds. With
        /// isFull true, it also tears down the arena and returns to NotInGame.
        /// </summary>
        public void DestroyLevel(bool isFull)
        {
            m_Players = null;

            if (m_PlayerObjs != null)
            {
                for (var i = 0; i < m_PlayerObjs.Length; i++)
                {
                    Destroy(m_PlayerObjs[i]);
                }
            }
            m_PlayerObjs = null;

            if (m_TrailObjs != null)
            {
                for (var i = 0; i < m_TrailObjs.Length; i++)
                {
                    Destroy(m_TrailObjs[i]);
                }
            }
            m_TrailObjs = null;

            if (m_Expls != null)
            {
                for (var i = 0; i < m_Expls.Length; i++)
                {
                    Destroy(m_Expls[i]);
                }
            }

            if (isFull)
            {
                Walls = null;

                if (m_WallsObjs != null)
                {
                    for (var i = 0; i < m_WallsObjs.Length; i++)
                    {
                        Destroy(m_WallsObjs[i]);
                    }
                }
                m_WallsObjs = null;
                if (m_FloorObj != null)
                {
                    Destroy(m_FloorObj);
                }
                m_FloorObj = null;

                m_GameState = ClientStateEnum.NotInGame;
            }
        }
        /// <summary>
        /// Runs only while playing or spectating. A click is ignored while the in-game menu is
        /// open. Otherwise it turns the live own rider, or else moves the camera to the next rider.
        /// Then every rider is simulated locally and its visuals are synced.
        /// </summary>
        public void Update()
        {
            if (m_GameState != ClientStateEnum.InGame && m_GameState != ClientStateEnum.Spec)
            {
                return;
            }

            Vector3 inputMousePos = Input.mousePosition;

            if (Input.GetMouseButtonDown(0) && !gameObject.GetComponent<MenuSlideController>().IsInGameMenu )
            {
                if (OwnPlayerInd >= 0 && m_Players[OwnPlayerInd].State == PlayerStateEnum.Live)
                {
                    // The screen half chooses the turn: on a 1920-pixel screen, a click at x 1000
                    // is past 960 and turns right.
                    var dir = inputMousePos.x > Screen.width / 2 ? PlayerMoto.TurnRight : PlayerMoto.TurnLeft;

                    DoTurn(dir);
                }
                else
                {
                    NextPartCamIndex();
                }
            }

            // msgTime is the current time in whole milliseconds, while timeKoef is the seconds
            // elapsed since the previous frame.
            var msgTime = Convert.ToInt64(Time.time * 1000);
            var timeKoef = Time.time - m_LastTime;
            m_LastTime = Time.time;
            for (var i = 0; i < m_Players.Length; i++)
            {
                // Explosions are handled before the simulation steps, so a rider's explosion state
                // is checked against its state at the start of the frame.
                ProcessExpl(i);

                var pl = m_Players[i];

                pl.ProcessSpeed(Walls, m_Players);

                pl.DoMovement(Walls, m_Players, false);

                pl.DoCycleRotation(msgTime);
                pl.ComputeHeight(timeKoef);
                pl.ProcessDie();

                // A rider no longer live loses its moto object; its model keeps being simulated,
                // but no transform or sound is updated.
                if (pl.State != PlayerStateEnum.Live)
                {
                    if (m_PlayerObjs[i] != null)
                    {
                        Destroy(m_PlayerObjs[i]);
                    }
                    continue;
                }

                var plObj = m_PlayerObjs[i];
                plObj.transform.position = new Vector3(pl.GetPosX(), 1.6f, pl.GetPosY());
                // The rotation is reset to identity each frame before yaw and then the negated
                // RotationN are applied, so the rotations do not build up across frames.
                plObj.transform.rotation = new Quaternion();
                plObj.transform.Rotate(pl.RotationY);

                plObj.transform.Rotate(-pl.RotationN);
                
                ProcessPlayerSound(pl, plObj);
            }

            // The camera and trails are updated only after every rider has moved this frame.
            ProcessCamera();

            CalcTrailMesh();
        }

        /// <summary>
        /// Stops the engine loop of a rider that is no longer live.
        /// </summary>
        private void ProcessPlayerSound(PlayerMoto pl, GameObject plObj)
        {
            if (!m_IsSound)
            {
                return;
            }

            if (pl.State != PlayerStateEnum.Live)
            {
                plObj.GetComponent<AudioSource>().Stop();
            }

        }

        /// <summary>
        /// Draws the names of other riders that are not dead and whose ground position projects
        /// inside the screen.
        /// </summary>
        public void OnGUI()
        {
            if (m_GameState == ClientStateEnum.InGame || m_GameState == ClientStateEnum.Spec)
            {

                for (var i = 0; i < m_Players.Length; i++)
                {
                    if (OwnPlayerInd == i)
                    {
                        continue;
                    }

                    var pl = m_Players[i];
                    if (pl.State == PlayerStateEnum.Die)
                    {
                        continue;
                    }

                    // Rider models keep their plane in x and y, which map to world x and z.
                    var scVect = Camera.main.WorldToScreenPoint(new Vector3(pl.GetPosX(), 0, pl.GetPosY()));
                    if (scVect.x < 0 || scVect.x > Screen.width)
                    {
                        continue;
                    }
                    if (scVect.y < 0 || scVect.y > Screen.height)
                    {
                        continue;
                    }

                    var w = Screen.width;
                    var h = Screen.height;
                    var style = new GUIStyle
                    {
                        alignment = TextAnchor.UpperLeft,
                        fontSize = h * 2 / 100,
                        normal = {textColor = new Color(1, 1, 1, 1)}
                    };
                    var size = style.CalcSize(new GUIContent(pl.Name));
                    // Screen-point y counts from the bottom while GUI y counts from the top, so
                    // the label is flipped and raised by 10% of the screen height. It is centred
                    // on the rider by half the text width.
                    var rect = new Rect(scVect.x - size.x*0.5f, (Screen.height - scVect.y) - h*0.1f, w, h*2/100);


                    GUI.Label(rect, pl.Name, style);

                }
            }
        }

        /// <summary>
        /// If the followed rider has died, ProcessCamera moves on to the next one. It follows the
        /// own rider until it is Die, so a Dying rider is still followed, and otherwise the
        /// spectated rider. The camera sits on a circle of m_CamRadius around the rider at height
        /// m_CamH, placed by the rider's yaw, and looks at the rider at ground level.
        /// </summary>
        private void ProcessCamera()
        {
            if (m_PartCameraIndex >= 0 && m_Players[m_PartCameraIndex].State == PlayerStateEnum.Die)
            {
                NextPartCamIndex();
            }

            var camIndex = -1;
            if (OwnPlayerInd >= 0)
            {
                camIndex = m_Players[OwnPlayerInd].State != PlayerStateEnum.Die ? OwnPlayerInd : GetPartCamIndex();
            }
            else
            {
                camIndex = GetPartCamIndex();
            }
            // With every rider dead there is none to follow, and the camera stays where it is.
            if (camIndex < 0)
            {
                return;
            }

            ProcessCamSpeed(camIndex);

            var mainCam = Camera.main;
            var pl = m_Players[camIndex];
            var plPos0 = new Vector3(pl.GetPosX(), 0, pl.GetPosY());
            mainCam.transform.position = new Vector3(m_CamRadius * Mathf.Sin(MathHelper.ToPi(m_Players[camIndex].RotationY.y + 5)),
                                                     m_CamH, 
                                                     m_CamRadius * Mathf.Cos(MathHelper.ToPi(m_Players[camIndex].RotationY.y + 5))) + plPos0;
            mainCam.transform.LookAt(plPos0);

            AudioSetVolume(camIndex);
        }

        /// <summary>
        /// koef = (rider speed - base speed) / (2 * base speed). With base 10 and a rider at 20,
        /// koef is 0.5, so the radius is 80 and the FOV 45. With a rider at 5, koef is -0.25, so
        /// the radius is 30 and the FOV 67.5.
        /// </summary>
        private void ProcessCamSpeed(int camIndex)
        {
            var speed = Prefs.Speed;
            var spectrSp = m_Players[camIndex].Speed;
            // A near-zero speed counts as base speed, so a stopped rider gets the default framing
            // with koef 0.
            if (spectrSp < 0.1f)
            {
                spectrSp = speed;
            }

            var koef = (spectrSp - speed) / (2*speed);
            m_CamRadius = s_CamRadius + 80 * koef;
            Camera.main.fieldOfView = s_Fov - 30 * koef;
        }

        /// <summary>
        /// Quietens the followed rider's engine and plays all others at full volume, skipping moto
        /// objects that have been destroyed.
        /// </summary>
        private void AudioSetVolume(int camIndex)
        {
            if (!m_IsSound)
            {
                return;
            }
            for (var i = 0; i < m_PlayerObjs.Length; i++)
            {
                var plObj = m_PlayerObjs[i];
                if (plObj == null)
                {
                    continue;
                }
                plObj.GetComponent<AudioSource>().volume = (i == camIndex) ? s_SoundMotoKoef : 1;
            }
        }

        private void NextPartCamIndex()
        {
            if (m_PartCameraIndex < 0 || m_Players.All(p => p.State == PlayerStateEnum.Die))
            {
                // The first selection picks the lowest-indexed rider that is not dead, and with
                // every rider dead there is none (-1).
                m_PartCameraIndex = Array.FindIndex(m_Players, p => p.State != PlayerStateEnum.Die);
            }
            else
            {
                // Steps forward, wrapping past the last index and skipping dead riders. The All
                // check above ensures some rider is not dead, so the loop ends. With four riders,
                // the index at 3 and rider 0 dead but rider 1 not, the index goes to 0 and then to
                // 1.
                m_PartCameraIndex = (m_PartCameraIndex + 1) % m_Players.Length;
                while (m_Players[m_PartCameraIndex].State == PlayerStateEnum.Die)
                {
                    m_PartCameraIndex = (m_PartCameraIndex + 1) % m_Players.Length;
                }
            }
        }

        /// <summary>
        /// Returns the current spectated rider, choosing the first one not dead when none is set;
        /// it never advances and can return -1.
        /// </summary>
        private int GetPartCamIndex()
        {
            if (m_PartCameraIndex < 0)
            {
                m_PartCameraIndex = Array.FindIndex(m_Players, p => p.State != PlayerStateEnum.Die);
            }

            return m_PartCameraIndex;
        }

        /// <summary>
        /// On the host the turn goes straight to OnClientTurn with the own player's ID; otherwise
        /// it goes through ClientDoTurn.
        /// </summary>
        private void DoTurn(int dir)
        {
            if (PhotonMy.IsServer())
            {
                PhotonMy.OnClientTurn(PhotonMy.GetOwnPlayer().ID, dir);
            }
            else
            {
                PhotonMy.ClientDoTurn(dir);
            }
        }

        /// <summary>
        /// Rebuilds each rider's trail mesh from scratch every frame; dead riders lose their trail
        /// object, while Dying riders still show theirs.
        /// </summary>
        private void CalcTrailMesh()
        {
            for (var i = 0; i < m_TrailObjs.Length; i++)
            {
                if (m_Players[i].State == PlayerStateEnum.Die)
                {
                    Destroy(m_TrailObjs[i]);
                    continue;
                }

                var obj = m_TrailObjs[i];
                var trail = new TrailMesh(m_Players[i]);
                var mesh = obj.GetComponent<MeshFilter>().mesh;
                // Clearing first keeps the old triangle indices from pointing past a shorter new
                // vertex array while the arrays are reassigned.
                mesh.Clear();
                mesh.vertices = trail.Vertices;
                mesh.normals = trail.Normals;
                mesh.uv = trail.Uv;
                mesh.triangles = trail.Triangles;

                mesh.colors = trail.Colors;
            }
        }

        /// <summary>
        /// Sets the material and tints its _Color with the rider's RGBA diffuse colour.
        /// </summary>
        private void SetPlObjColour(GameObject obj, PlayerMoto pl, Material mat)
        {
            var plColor = pl.GetColorDiffuse();

            var motoColor = new Color(plColor[0], plColor[1], plColor[2], plColor[3]);

            obj.GetComponent<MeshRenderer>().material = mat;
            obj.GetComponent<MeshRenderer>().material.SetColor("_Color", motoColor);
        }

        /// <summary>
        /// Creates the explosion mesh in the rider's colour and stores it at the rider's index.
        /// </summary>
        private void CreatePlayerExpl(int plIndex)
        {
            var plMove = m_Players[plIndex];
            var tmpExpl = new GameObject("Expl", typeof (MeshFilter), typeof (MeshRenderer));
            m_Expls[plIndex] = tmpExpl;
            tmpExpl.GetComponent<MeshFilter>().mesh = DrawLineHelper.NewExpl();
            SetPlObjColour(tmpExpl, plMove, MaterialDs);
        }

        /// <summary>
        /// Reallocates the explosion array when it is missing or the rider count has changed. An
        /// explosion is created, with a crash sound, only when a rider is Dying and has no
        /// explosion yet. It is destroyed when the rider is not Dying and follows the moto while
        /// both exist.
        /// </summary>
        private void ProcessExpl(int plIndex)
        {
            if (m_Expls == null || m_Expls.Length != m_Players.Length)
            {
                m_Expls= new GameObject[m_Players.Length];
            }

            var pl = m_Players[plIndex];
            if (pl.State == PlayerStateEnum.Dying && m_Expls[plIndex] == null)
            {
                CreatePlayerExpl(plIndex);
                if (m_IsSound)
                {
                    var sa = PlayClipAt(SoundCrash, m_PlayerObjs[plIndex].transform.position);
                    sa.volume = s_SoundCrashKoef;
                    sa.minDistance = 30;
                }
            }
            if (pl.State != PlayerStateEnum.Dying)
            {
                Destroy(m_Expls[plIndex]);
            }

            if (m_PlayerObjs[plIndex] != null && m_Expls[plIndex] != null)
            {
                m_Expls[plIndex].transform.position = m_PlayerObjs[plIndex].transform.position;
            }
        }

        /// <summary>
        /// Plays a clip once from a temporary object at pos, destroyed after the clip's length; the
        /// returned source lets the caller set volume and range.
        /// </summary>
        private AudioSource PlayClipAt(AudioClip clip, Vector3 pos)
        {
            var tempGo = new GameObject("TempAudio");
            tempGo.transform.position = pos;
            var aSource = tempGo.AddComponent<AudioSource>();
            aSource.clip = clip;
            aSource.Play();
            Destroy(tempGo, clip.length);
            return aSource;
        }

        /// <summary>
        /// Tints only the first material whose name starts with "No Name" on the prefab's first
        /// child; if there is no such material, the colours stay unchanged.
        /// </summary>
        private void SetMotoColor(GameObject moto, PlayerMoto pl)
        {
            var colors = pl.GetColorDiffuse();

            var motoColor = new Color(colors[0], colors[1], colors[2], colors[3]);

            var obj = moto.transform.GetChild(0).gameObject;
            var matIndex = Array.FindIndex(obj.GetComponent<MeshRenderer>().materials, w => w.name.StartsWith("No Name"));

            if (matIndex >= 0)
            {
                obj.GetComponent<MeshRenderer>().materials[matIndex].SetColor("_Color", motoColor);
            }
        }

        /// <summary>
        /// These two handlers are the entry points into the match flow; LeaveMatch is the only
        /// other way to change state.
        /// </summary>
        public void Start()
        {
            MessageManagerSingleton.Instance.AddMessageProcessor<ServerPrepareGameMessage>(ProcessPrepare);
            MessageManagerSingleton.Instance.AddMessageProcessor<ServerInGameMessage>(ProcessInGame);
        }

        /// <summary>
        /// The arena is built the first time from NotInGame. Any entry into Prepare from another
        /// state resets the message counter to 0 and silences the engines. The label then shows
        /// either a one-decimal countdown, with a winner line above it when a name is given, or a
        /// waiting notice.
        /// </summary>
        private void ProcessPrepare(ServerPrepareGameMessage msg)
        {
            m_MsgCounter = msg.MsgNumber;

            if (m_GameState == ClientStateEnum.NotInGame)
            {
                CreateLevel();
            }
            if (m_GameState != ClientStateEnum.Prepare)
            {
                m_MsgCounter = 0;
                AudioOff();
            }
            m_GameState = ClientStateEnum.Prepare;

            if (msg.PrepareToStart)
            {
                var winnerMsg = !String.IsNullOrEmpty(msg.WinnerName)
                    ? String.Format("Winner: {0}" + Environment.NewLine, msg.WinnerName)
                    : string.Empty;
                gameObject.GetComponent<InGameScreenController>()
                    .SetLabel(String.Format("{1}Prepare: {0}", msg.TimeToStart.ToString("F1"), winnerMsg));
            }
            else
            {
                gameObject.GetComponent<InGameScreenController>().SetLabel("Waiting for players");
            }
        }

        private void AudioOff()
        {
            if (!m_IsSound)
            {
                return;
            }

            if (m_PlayerObjs == null)
            {
                return;
            }

            foreach (var plMoto in from x in m_PlayerObjs where x != null select x)
            {
                plMoto.GetComponent<AudioSource>().Stop();
            }
        }

        /// <summary>
        /// From Prepare the client starts playing: it clears the label, drops the last round's
        /// riders but keeps the arena, and rebuilds riders and colours. From NotInGame it joins as
        /// a spectator, building both arena and riders. In either in-game state a snapshot numbered
        /// lower than the last applied one is ignored, and an equal number is applied again.
        /// </summary>
        private void ProcessInGame(ServerInGameMessage msg)
        {
            if (m_GameState == ClientStateEnum.Prepare)
            {
                gameObject.GetComponent<InGameScreenController>().SetLabel(null);
                m_GameState = ClientStateEnum.InGame;
                DestroyLevel(false);
                InitGame(msg);
                SetLevelColor();
            }
            if (m_GameState == ClientStateEnum.NotInGame)
            {
                gameObject.GetComponent<InGameScreenController>().SetLabel("Wait for the end of the match");
                m_GameState = ClientStateEnum.Spec;
                CreateLevel();
                InitGame(msg);
            }
            if (m_GameState == ClientStateEnum.InGame || m_GameState == ClientStateEnum.Spec)
            {
                if (msg.MsgNumber < m_MsgCounter)
                {
                    return;
                }
                m_MsgCounter = msg.MsgNumber;

                RecieveUpdateGameState(msg);
            }
        }

        /// <summary>
        /// Relies on the message listing riders in the same order and count that InitGame used.
        /// </summary>
        private void RecieveUpdateGameState(ServerInGameMessage msg)
        {
            for (var i = 0; i < msg.Players.Length; i++)
            {
                var plMsg = msg.Players[i];
                var pl = m_Players[i];
                RecieveUpdatePlayer(pl, plMsg);
            }
        }

        /// <summary>
        /// Announces a crash only on the change from Live to another state, before State is
        /// overwritten.
        /// </summary>
        private void RecieveUpdatePlayer(PlayerMoto pl, ServerInGameMessage.ServerPlayerData plMsg)
        {

            if (plMsg.State != PlayerStateEnum.Live && pl.State == PlayerStateEnum.Live)
            {
                gameObject.GetComponent<MessagesController>().AddNoteText(String.Format("{0} crashed", pl.Name));
            }
            pl.Speed = plMsg.Speed;
            pl.State = plMsg.State;

            // Rebuilds the trail from the snapshot: n positions make n-1 segments, so at least two
            // positions are needed. The last segment, at index n-2, is the current leg.
            pl.Trails = new System.Collections.Generic.List<Segment>();

            for (var i = 0; i < plMsg.Positions.Length - 1; i++)
            {
                var pos = plMsg.Positions[i];
                var posNext = plMsg.Positions[i + 1];
                pl.Trails.Add(new Segment { VecStart = new Vector3(pos.X, pos.Y), VecDirection = new Vector3(posNext.X-pos.X, posNext.Y-pos.Y) });
            }

            pl.TrailOffset = plMsg.Positions.Length - 2;

            // Sets the heading from the current leg: +x is 3, -x is 1, +y is 2, -y is 0, and the y
            // checks run last so they decide. A leg from (10,5) to (10,12) gives 2.
            var direction = 0;
            if (pl.Trails[plMsg.Positions.Length - 2].VecDirection.x > 0)
            {
                direction = 3;
            }
            if (pl.Trails[plMsg.Positions.Length - 2].VecDirection.x < 0)
            {
                direction = 1;
            }
            if (pl.Trails[plMsg.Positions.Length - 2].VecDirection.y > 0)
            {
                direction = 2;
            }
            if (pl.Trails[plMsg.Positions.Length - 2].VecDirection.y < 0)
            {
                direction = 0;
            }

            var timeKoef = Convert.ToInt64(Time.time * 1000);
            var trailsLen = pl.Trails.Count;

            // A changed heading is applied as a timed client turn, but with a single segment,
            // before any turn, the heading is set directly.
            if (pl.Direction != direction && trailsLen != 1)
            {
                pl.DoTurnClient(direction, timeKoef);
            }

            if (trailsLen == 1)
            {
                pl.Direction = direction;
            }
        }
    }
}
