using UnityEngine;
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Engine.Handlers;
using Zenvodor.XQuest1.Engine.Language;
using Zenvodor.XQuest1.Engine.Achievements;
using Zenvodor.XQuest1.Items.Domain;
using Zenvodor.XQuest1.Domain.Cards;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Domain;
using RG_GameCamera;
using RG_GameCamera.Input;
using RG_GameCamera.Config;

namespace Zenvodor.XQuest1.Items
{
    /// <summary>
    /// Descrizione di xQuest.
    /// </summary>
    public class Level : MonoBehaviour
    {
        #region Public Members

        public enum LevelHighlightStatuses { None, Actions, Spells, Items };

        /// <summary>
        /// Instanza singleton del gioco.
        /// </summary>
        public static Level Instance;

        /// <summary>
        /// La mappa di gioco, collezione a 2 dimensioni di quadrati.
        /// </summary>
        public LevelSquare[][] Squares;

        /// <summary>
        /// Eroe ancora giocanti.
        /// </summary>
        public List<Enemy> HeroCreatures;

        /// <summary>
        /// Tutti i nemici del livello.
        /// </summary>
        public List<Enemy> Enemies;

        /// <summary>
        /// Controllo se il flag di input è stato modificato.
        /// </summary>
        protected bool isInputDirty = false;

        /// <summary>
        /// Numero di turni rimasti.
        /// </summary>
        public int TurnsLimit;

        /// <summary>
        /// Turno corrente.
        /// </summary>
        public int CurrentTurn;

        /// <summary>
        /// Flag impostato quando il boss è giocante (uccisione addizionale della creatura).
        /// </summary>
        public bool IsBossInPlay;

        /// <summary>
        /// Flag impostato quando l'uccisione del boss rende possibile l'uscita e quindi la termina con la vittoria.
        /// </summary>
        public bool IsBossRequiredToExitAndAlive;

        /// <summary>
        /// Flag impostato quando uno speciale item è trovabile e la sua collezione è richiesta per completare il livello.
        /// </summary>
        public bool IsItemRequiredToExitAndToBeSearched;

        /// <summary>
        /// Eroi ancora giocanti.
        /// </summary>
        public List<LevelCharacter> Heroes;

        /// <summary>
        /// Eroi ancora giocanti.
        /// </summary>
        public List<Enemy> PlayingEnemies;

        /// <summary>
        /// Nemico corrente selezionato.
        /// </summary>
        private Enemy CurrentEnemy;

        #endregion




        #region Initialization

        /// <summary>
        /// Padding che ciascun tile ha rispetto a un qualsiasi bordo.
        /// </summary>
        public const int MARGIN_TILES_COUNT = 2;

        /// <summary>
        /// Tempo di attesa prima di calcolare l'azione nemica.
        /// </summary>
        protected const float CPU_THINK_TIME = 0.35f;

        #endregion




        #region Unity Functions

        /// <summary>
        /// Start.
        /// </summary>
        void Awake()
        {
            // The single static instance is set here and cleared in OnDestroy. Access through
            // Instance is valid only while this level object exists.
            Instance = this;
        }

        /// <summary>
        /// End.
        /// </summary>
        void OnDestroy()
        {
            Instance = null;

            // non gestito correttamente da solo
            UnregisterEasyTouch();
        }

        /// <summary>
        /// Step update.
        /// </summary>
        void Update()
        {
            // calcolo step di animazione personaggi
            if (Heroes != null)
            {
                // Heroes also holds summoned hero creatures, so they animate here too.
                foreach (LevelCharacter hero in Heroes)
                {
                    hero.StepUpdate();
                }
            }

            if (PlayingEnemies != null)
            {
                foreach (Enemy enemy in PlayingEnemies)
                {
                    // Enemies not yet discovered or already removed are skipped.
                    if (enemy.IsPlaying)
                    {
                        enemy.StepUpdate();
                    }
                }
            }

            // This runs after every gesture callback of the frame, so the dirty flag shows whether
            // any camera gesture came in this frame.
            UpdateInput();
        }

        private int raycastLayerMask = 0;

        #endregion




        #region Easy Touch Diposable

        private void OnEnable()
        {
            RegisterEasyTouch();
        }

        private void OnDisable()
        {
            UnregisterEasyTouch();
        }

        protected void RegisterEasyTouch()
        {
            // Every += here has a matching -= in UnregisterEasyTouch. OnEnable and OnDisable keep
            // the pair balanced across disable and enable.
            EasyTouch.On_SimpleTap += On_SimpleTap;
            EasyTouch.On_DoubleTap += On_DoubleTap;
            EasyTouch.On_Pinch += On_Pinch;
            EasyTouch.On_Twist += On_Twist;
            EasyTouch.On_Drag += On_Drag;
        }

        protected void UnregisterEasyTouch()
        {
            EasyTouch.On_SimpleTap -= On_SimpleTap;
            EasyTouch.On_DoubleTap -= On_DoubleTap;
            EasyTouch.On_Pinch -= On_Pinch;
            EasyTouch.On_Twist -= On_Twist;
            EasyTouch.On_Drag -= On_Drag;
        }

        public void On_SimpleTap(Gesture gesture)
        {
            // Only taps on an object with a LevelSquareVisual that is linked to a square reach
            // game logic.
            if (gesture.pickedObject != null)
            {
                LevelSquareVisual sqVisual = gesture.pickedObject.GetComponent<LevelSquareVisual>();
                if (sqVisual != null)
                {
                    LevelSquare square = sqVisual.Square;
                    if (square != null)
                    {
                        OnSquareTapped(square, 0f);
                    }
                }
            }
        }

        public void On_DoubleTap(Gesture gesture)
        {
            if (gesture.pickedObject != null)
            {
                LevelSquareVisual sqVisual = gesture.pickedObject.GetComponent<LevelSquareVisual>();
                if (sqVisual != null)
                {
                    LevelSquare square = sqVisual.Square;
                    if (square != null)
                    {
                        OnSquareDoubleTapped(square);
                    }
                }
            }
        }

        /// <summary>
        /// On pinch input tap.
        /// </summary>
        public void On_Pinch(Gesture gesture)
        {
            if (gesture.deltaPinch != 0)
            {
                CustomInput preset = InputManager.Instance.GetInputPresetCurrent() as CustomInput;
                if (preset)
                {
                    // Example: a 100-pixel pinch change gives 0.2 of zoom.
                    float deltaZoom = gesture.deltaPinch * 0.002f;

                    preset.OnZoom(deltaZoom);

                    // The zoom input is marked not valid so the camera does not apply its own zoom
                    // input on top of the one passed through the preset.
                    InputManager.Instance.GetInputArray()[(int)CustomInput.CustomInputTypes.Zoom].Valid = false;

                    isInputDirty = true;
                }
            }
        }

        /// <summary>
        /// On twist input tap.
        /// </summary>
        public void On_Twist(Gesture gesture)
        {
            if (gesture.twistAngle != 0)
            {
                bool isRotateValid = InputManager.Instance.GetInputArray()[(int)CustomInput.CustomInputTypes.Rotate].Valid;
                // A twist is passed to the camera only when the camera's own rotate input is not
                // already valid.
                if (!isRotateValid)
                {
                    CustomInput preset = InputManager.Instance.GetInputPresetCurrent() as CustomInput;
                    if (preset)
                    {
                        // Example: a 10 degree twist gives 4 units of rotation.
                        float deltaRotation = gesture.twistAngle * 0.4f;

                        preset.OnRotate(new Vector2(deltaRotation, 0.0f));

                        isInputDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// On drag input tap.
        /// </summary>
        public void On_Drag(Gesture gesture)
        {
            // Only one-finger drags move the camera, so two-finger pinch and twist do not also
            // pan.
            if (gesture.touchCount == 1 && gesture.deltaPosition != Vector2.zero)
            {
                CustomInput preset = InputManager.Instance.GetInputPresetCurrent() as CustomInput;
                if (preset)
                {
                    // The sign is flipped so the map follows the finger. Example: a 50-pixel drag
                    // gives -3.
                    Vector2 deltaMove = -gesture.deltaPosition * 0.06f;

                    preset.OnMove(deltaMove);

                    isInputDirty = true;
                }
            }
        }

        /// <summary>
        /// Ripristina lo stato dell'input.
        /// </summary>
        protected void ResetCameraInput()
        {
            InputManager.Instance.ResetInputArray();
        }

        public void SetInputDirty()
        {
            isInputDirty = true;
        }

        /// <summary>
        /// Gestisce lo stato dell'input.
        /// </summary>
        protected void UpdateInput()
        {
            // The flag must be set again in every frame a gesture is received. In a frame with
            // none, the camera input array is reset so the last delta is not applied again.
            if (!isInputDirty)
            {
                ResetCameraInput();
            }

            isInputDirty = false;
        }

        #endregion




        #region Creazione Livello

        /// <summary>
        /// Inizializza una partita o una parte di partita da un salvataggio di un livello.
        /// </summary>
        public void InitNewGame()
        {
            EditorQuestInfo questInfo = XQContext.Slot.QuestStatus.Quest.QuestInfo;
            EditorLevelInfo level = LoadLevelInfos();

            Enemies = new List<Enemy>();
            PlayingEnemies = new List<Enemy>();
            Heroes = new List<LevelCharacter>();
            HeroCreatures = new List<Enemy>();

            foreach (Hero hero in XQContext.Slot.LevelStatus.Heroes)
            {
                hero.InitForNewGame(true);
                Heroes.Add(hero);
            }

            TurnsLimit = level.TurnsLimit;
            CurrentTurn = 0;

            if (questInfo.IsLevelsAutogen)
            {
                LevelHelper.LoadRandomLevel(level);
            }

            if (level.MapItems != null && level.MapItems.Count > 0)
            {
                // With MARGIN_TILES_COUNT = 2, the grid gets 8 extra rows and columns and the map
                // starts at index 4. A 5-row map becomes 13 row arrays, with data in rows 4..8.
                // The +4 offset is even, so map tiles keep even indices and separators keep odd
                // ones.
                int sizePadding = MARGIN_TILES_COUNT * 4;
                int rowPadding = MARGIN_TILES_COUNT * 2;
                int colPadding = MARGIN_TILES_COUNT * 2;

                // Each row array is sized from its own map row, so rows can differ in length.
                // Padding rows are sized later from the first map row only.
                Squares = new LevelSquare[sizePadding + level.MapItems.Count][];

                int tileId = 1;
                for (int r = 0; r < level.MapItems.Count; r++)
                {
                    int row = r + rowPadding;
                    Squares[row] = new LevelSquare[sizePadding + level.MapItems[r].Count];

                    for (int c = 0; c < level.MapItems[r].Count; c++)
                    {
                        int col = c + colPadding;
                        MapItem mapItem = level.MapItems[r][c];

                        if (mapItem.IsHSep || mapItem.IsVSep)
                        {
                            Squares[row][col] = new LevelSquare(LevelSquare.SquareTypes.Separator, row, col);
                        }
                        else
                        {
                            Squares[row][col] = new LevelSquare(LevelSquare.SquareTypes.Normal, row, col);
                        }
                        if (mapItem.Tile != null)
                        {
                            Squares[row][col].Tile = new LevelTile(mapItem, row, col, tileId++);
                        }
                        if (mapItem.Item != null)
                        {
                            if (mapItem.Item.ItemType == EditorItem.EditorItemTypes.Item)
                            {
                                LevelItem item = new LevelItem(mapItem, row, col);
                                Squares[row][col].Item = item;
                            }
                            // nelle missioni online in cui esistono anche i personaggi, quelli degli altri utenti sono marcati come eroi
                            // ma devono essere considerati come nemici, verificarlo al loro caricamento
                            else
                            {
                                // A negative index means the name is not a hero asset, so the
                                // character is created as an enemy.
                                int heroAssetIndex = LevelHelper.GetHeroAssetLocation(mapItem.Item.Name);
                                if (heroAssetIndex >= 0)
                                {
                                    // Asset indices beyond the party size, or matching a non-hero,
                                    // are skipped, so that map character is not placed.
                                    if (heroAssetIndex < Heroes.Count && Heroes[heroAssetIndex].IsHero)
                                    {
                                        Hero hero = (Hero)Heroes[heroAssetIndex];

                                        hero.InitAsset(mapItem, row, col);
                                        hero.MovementCompleted += hero_MovementCompleted;
                                        hero.LocationChanged += character_LocationChanged;

                                        if (hero.IsPlaying)
                                        {
                                            Squares[row][col].Character = hero;
                                        }
                                        else
                                        {
                                            // Heroes no longer playing are marked removed so the
                                            // level checks ignore them.
                                            hero.IsRemovedFromLevel = true;
                                        }
                                    }
                                }
                                else
                                {
                                    Enemy enemy = new Enemy(mapItem, row, col);
                                    enemy.MovementCompleted += enemy_MovementCompleted;
                                    enemy.LocationChanged += character_LocationChanged;

                                    Squares[row][col].Character = enemy;
                                    Enemies.Add(enemy);
                                }
                            }
                        }
                    }
                }

                // Rows above and below the map have no map data. They take the first map row's
                // width plus padding.
                int maxCol = sizePadding + level.MapItems[0].Count;

                for (int r = 0; r < Squares.Length; r++)
                {
                    if (Squares[r] == null)
                    {
                        Squares[r] = new LevelSquare[maxCol];
                    }

                    for (int c = 0; c < Squares[r].Length; c++)
                    {
                        if (Squares[r][c] == null)
                        {
                            // Padding cells on rows or columns where (index - 2) % 4 == 0, or on
                            // the last row or column, get plain squares with no tile at even/even
                            // positions. Every other padding tile position gets a 2x2 border tile.
                            // A border tile placed at every second tile step covers the gap up to
                            // the next one.
                            if ((r - 2) % 4 == 0 || r == Squares.Length - 1 ||
                                (c - 2) % 4 == 0 || c == Squares[r].Length - 1)
                            {
                                if (r % 2 == 0 && c % 2 == 0)
                                {
                                    Squares[r][c] = new LevelSquare(LevelSquare.SquareTypes.Normal, r, c);
                                }
                                else
                                {
                                    CreateEmptySeparator(r, c);
                                }
                            }
                            else
                            {
                                if (r % 2 == 0 && c % 2 == 0)
                                {
                                    CreateEmptyTile(r, c, true);
                                }
                                else
                                {
                                    CreateEmptySeparator(r, c);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A level with no map cells cannot be built, so it fails here.
                throw new System.Exception("Level map items is null or empty!");
            }

            // Ordering rule: with cloned tiles, FinalizeSquares must clone multi-cell tiles before
            // PrepareLayer parents their visuals. Without clones, PrepareLayer runs while each
            // tile is referenced only from its origin square, before FinalizeSquares spreads the
            // shared reference.
            if (XQGameContext.HasClonedTiles)
            {
                // che squares è completo e si possono clonare anche i tiles
                FinalizeSquares();

                // poi si possono anche inizializzare visuals e dimensioni corrette
                PrepareLayer();
            }
            else
            {
                // senza copie prepare layer deve per forza essere prima di aver recuperati i puntatori unici ai tile
                PrepareLayer();

                // questo lo posso anche lasciare indietro
                FinalizeSquares();
            }

            // Visibility and win checks need the full grid and all characters placed, so they must
            // stay last.
            CheckInitialVisibility();
            CheckWinningConditions();
        }

        /// <summary>
        /// Crea un tile vuoto nel livello.
        /// </summary>
        protected void CreateEmptyTile(int row, int col, bool isBorder)
        {
            Squares[row][col] = new LevelSquare(LevelSquare.SquareTypes.Normal, row, col);

            LevelSquare square = Squares[row][col];
            LevelTile tile = new LevelTile();

            // Border tiles are 2x2 and regular empty tiles are 1x1. Original size and current size
            // start equal.
            tile.TileType = XQConsts.LevelTileTypes.empty;
            tile.ImagePath = !isBorder ? "tile_empty01" : "tile_border";
            tile.Row = row;
            tile.Col = col;
            tile.HeightRows = !isBorder ? 1 : 2;
            tile.WidthCols = !isBorder ? 1 : 2;
            tile.OriginalHeightRows = !isBorder ? 1 : 2;
            tile.OriginalWidthCols = !isBorder ? 1 : 2;

            square.Tile = tile;
            Squares[row][col].Tile.Init();
        }

        /// <summary>
        /// Crea un separatore vuoto nel livello.
        /// </summary>
        protected void CreateEmptySeparator(int row, int col)
        {
            Squares[row][col] = new LevelSquare(LevelSquare.SquareTypes.Separator, row, col);
        }

        /// <summary>
        /// Recupera lo stato corrente del livello per il salvataggio.
        /// </summary>
        public LevelState GetSaveStatus()
        {
            LevelState saveStatus = new LevelState();

            // The lists and grid are shared, not copied. Call PrepareForSave first, which changes
            // Squares in place, so a save does not hold shared or blank cells.
            saveStatus.Squares = Squares;
            saveStatus.HeroCreatures = HeroCreatures;
            saveStatus.Enemies = Enemies;
            saveStatus.TurnsLimit = TurnsLimit;
            saveStatus.CurrentTurn = CurrentTurn;
            saveStatus.IsBossInPlay = IsBossInPlay;
            saveStatus.IsBossRequiredToExitAndAlive = IsBossRequiredToExitAndAlive;
            saveStatus.IsItemRequiredToExitAndToBeSearched = IsItemRequiredToExitAndToBeSearched;

            return saveStatus;
        }

        /// <summary>
        /// Carica lo stato del livello da un salvataggio.
        /// </summary>
        public void LoadFromSavedStatus(LevelState state)
        {
            Squares = state.Squares;
            HeroCreatures = state.HeroCreatures;
            Enemies = state.Enemies;
            TurnsLimit = state.TurnsLimit;
            CurrentTurn = state.CurrentTurn;
            IsBossInPlay = state.IsBossInPlay;
            IsBossRequiredToExitAndAlive = state.IsBossRequiredToExitAndAlive;
            IsItemRequiredToExitAndToBeSearched = state.IsItemRequiredToExitAndToBeSearched;
        }

        /// <summary>
        /// Inizializza una partita o una parte di partita da un salvataggio di un livello.
        /// </summary>
        public void InitSavedGame()
        {
            EditorLevelInfo level = LoadLevelInfos();

            Heroes = new List<LevelCharacter>();

            foreach (Hero hero in XQContext.Slot.LevelStatus.Heroes)
            {
                hero.InitAsset();
                Heroes.Add(hero);
            }

            if (HeroCreatures != null)
            {
                foreach (Enemy creature in HeroCreatures)
                {
                    creature.Init();
                    Heroes.Add(creature);
                }
            }
            else
            {
                HeroCreatures = new List<Enemy>();
            }

            // importante notare che il recupero dello stato dei nemici cambia sempre la lista Squares
            // senza più tenere un riferimento, devono essere prima i nemici e poi le squares

            RestoreSquares();
            RestoreHeroes();
            RestoreEnemies();

            if (XQGameContext.HasClonedTiles)
            {
                // che squares è completo
                FinalizeSquares();

                // poi si possono anche inizializzare visuals e dimensioni corrette
                PrepareLayer();
            }
            else
            {
                // senza copie prepare layer deve per forza essere prima di aver recuperati i puntatori unici ai tile
                PrepareLayer();

                // questo lo posso anche lasciare indietro
                FinalizeSquares();
            }
        }

        protected EditorLevelInfo LoadLevelInfos()
        {
            EditorLevelInfo level = XQContext.Slot.LevelInfo;
            EditorQuestInfo questInfo = XQContext.Slot.QuestInfo;

            // imposta le opzioni recuperate per questo livello
            // tileset default
            XQGameContext.TileSetName = "Dungeon01";

            // item set defalt
            XQGameContext.ItemsSetName = "Dungeon01";

            // The tile set name is fixed to the default before the flags are read from it. Fog
            // clearing over empty space follows see-through walls.
            XQGameContext.HasClonedTiles = LevelHelper.TilesetHasClonedTiles(XQGameContext.TileSetName);
            XQGameContext.IsSeeThroughWalls = LevelHelper.TilesetCanSeeThroughWalls(XQGameContext.TileSetName);
            XQGameContext.HasWallsTexture = LevelHelper.TilesetHasWallsTexture(XQGameContext.TileSetName);

            XQGameContext.IsFogRemovedOnEmpty = XQGameContext.IsSeeThroughWalls;

            return level;
        }

        /// <summary>
        /// Ripristina lo stato dei tiles e degli item dal salvataggio.
        /// </summary>
        protected void RestoreSquares()
        {
            // Null squares come from PrepareForSave. They are recreated as empty non-border tiles
            // at even/even positions and as separators elsewhere.
            for (int r = 0; r < Squares.Length; r++)
            {
                for (int c = 0; c < Squares[r].Length; c++)
                {
                    if (Squares[r][c] == null)
                    {
                        if (r % 2 == 0 && c % 2 == 0)
                        {
                            CreateEmptyTile(r, c, false);
                        }
                        else
                        {
                            CreateEmptySeparator(r, c);
                        }
                    }
                    // importante solo se non ci sono copie
                    // nel caso di ciclopi è obbligatorio avere tanti riferimenti univoci degli stessi oggetti
                    else if (!XQGameContext.HasClonedTiles)
                    {
                        // tiles già previsti per serializzazione
                        if (Squares[r][c].Tile != null)
                        {
                            if (Squares[r][c].Tile.Row != r || Squares[r][c].Tile.Col != c)
                            {
                                Squares[r][c].Tile = null;
                            }
                        }

                        // items già previsti per serializzazione
                        if (Squares[r][c].Item != null)
                        {
                            if (Squares[r][c].Item.Row != r || Squares[r][c].Item.Col != c)
                            {
                                Squares[r][c].Item = null;
                            }
                        }

                        Squares[r][c].Init();
                    }
                    // se ci sono copie la cosa è tendenzialmente speculare
                    else
                    {
                        // In cloned mode an origin tile may have been saved at 1x1. Its original
                        // size is restored just for Init so the visual is built at full size.
                        // Afterwards it is set back to 1x1 so FinalizeSquares does not spread it
                        // again over cells that already hold clones.
                        bool isRoomCopyResize = false;
                        if (Squares[r][c].Tile != null && !Squares[r][c].Tile.IsClonedTile)
                        {
                            if (Squares[r][c].Tile.HeightRows != Squares[r][c].Tile.OriginalHeightRows || Squares[r][c].Tile.WidthCols != Squares[r][c].Tile.OriginalWidthCols)
                            {
                                Squares[r][c].Tile.HeightRows = Squares[r][c].Tile.OriginalHeightRows;
                                Squares[r][c].Tile.WidthCols = Squares[r][c].Tile.OriginalWidthCols;

                                isRoomCopyResize = true;
                            }
                        }

                        // items già previsti per serializzazione
                        if (Squares[r][c].Item != null)
                        {
                            if (Squares[r][c].Item.Row != r || Squares[r][c].Item.Col != c)
                            {
                                Squares[r][c].Item = null;
                            }
                        }

                        Squares[r][c].Init();

                        if (isRoomCopyResize)
                        {
                            // impedisco che i tiles dopo una creazione di copie rimangano settati con le dimensioni originali
                            Squares[r][c].Tile.HeightRows = 1;
                            Squares[r][c].Tile.WidthCols = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ripristina lo stato dei personaggi posizionati nel livello.
        /// </summary>
        public void RestoreHeroes()
        {
            foreach (LevelCharacter hero in Heroes)
            {
                hero.MovementCompleted += hero_MovementCompleted;
                hero.LocationChanged += character_LocationChanged;

                // se si sta muovendo ferma il suo movimento
                if (hero.Status == XQConsts.CharStatuses.Moving)
                {
                    hero.Status = XQConsts.CharStatuses.Normal;
                }

                if (hero.IsPlaying)
                {
                    // Only heroes still playing are placed on the grid. Dead or exited heroes keep
                    // their Row/Col but occupy no square.
                    Squares[hero.Row][hero.Col].Character = hero;
                }
            }
        }

        /// <summary>
        /// Ripristina lo stato dei personaggi nemici posizionati nel livello.
        /// </summary>
        public void RestoreEnemies()
        {
            PlayingEnemies = new List<Enemy>();

            if (Enemies != null)
            {
                foreach (Enemy enemy in Enemies)
                {
                    enemy.Init();
                    enemy.MovementCompleted += enemy_MovementCompleted;
                    enemy.LocationChanged += character_LocationChanged;

                    // se si sta muovendo ferma il suo movimento
                    if (enemy.Status == XQConsts.CharStatuses.Moving)
                    {
                        enemy.Status = XQConsts.CharStatuses.Normal;
                    }

                    if (enemy.IsPlaying)
                    {
                        Squares[enemy.Row][enemy.Col].Character = enemy;

                        // Enemies on the grid that have not been discovered yet stay out of
                        // PlayingEnemies until SetVisibleToHeroes adds them.
                        if (enemy.IsInPlay)
                        {
                            PlayingEnemies.Add(enemy);

                            if (enemy.IsEnemyBoss)
                            {
                                IsBossInPlay = true;
                            }
                        }
                    }
                }
            }
            else
            {
                Enemies = new List<Enemy>();
            }
        }

        /// <summary>
        /// Piazza credenzato tutti gli elementi delle squares.
        /// </summary>
        protected void PrepareLayer()
        {
            for (int r = 0; r < Squares.Length; r++)
            {
                // Null rows or squares are skipped, since this can run before empty cells are
                // filled in.
                if (Squares[r] != null)
                {
                    for (int c = 0; c < Squares[r].Length; c++)
                    {
                        if (Squares[r][c] != null)
                        {
                            // posiziona il square come elemento di livello
                            if (Squares[r][c].Visual != null)
                            {
                                Squares[r][c].Visual.transform.parent = this.transform;
                            }

                            if (Squares[r][c].Tile != null)
                            {
                                // posiziona il tile come elemento di livello
                                if (Squares[r][c].Tile.Visual != null)
                                {
                                    Squares[r][c].Tile.Visual.transform.parent = this.transform;
                                }

                                // posiziona il fog come elemento di livello
                                if (Squares[r][c].Tile.Fog != null)
                                {
                                    Squares[r][c].Tile.Fog.transform.parent = this.transform;
                                }
                            }

                            // posiziona l'item come elemento di livello, ma non per le copie
                            if (Squares[r][c].Item != null && Squares[r][c].Item.Visual != null && !Squares[r][c].Item.IsClonedItem(r, c))
                            {
                                Squares[r][c].Item.Visual.transform.parent = this.transform;
                            }

                            // posiziona il character come elemento di livello, ma non per le copie
                            if (Squares[r][c].Character != null && Squares[r][c].Character.IsPlaying && Squares[r][c].Character.Visual != null && !Squares[r][c].Character.IsClonedChar(r, c))
                            {
                                Squares[r][c].Character.Visual.transform.parent = this.transform;
                            }
                        }
                    }
                }
            }

            InitCameraBounds();
        }

        /// <summary>
        /// Imposta le corrette dimensioni dei tile e degli item, anche per le corrispondenze non piazzate correttamente.
        /// </summary>
        public void FinalizeSquares()
        {
            // Tiles and items start only on even/even squares, so the scan steps by 2. Only the
            // origin square (Tile.Row/Col equal to r/c) spreads its size, so copies already placed
            // are not spread again.
            for (int r = 0; r < Squares.Length; r += 2)
            {
                for (int c = 0; c < Squares[r].Length; c += 2)
                {
                    //-----------------------------
                    // aggiornamento delle dimensioni dei tile
                    //-----------------------------
                    if (Squares[r][c].Tile != null && Squares[r][c].Tile.Row == r && Squares[r][c].Tile.Col == c)
                    {
                        // setta correttamente ogni corrispondenza vuota per un tile multiplo
                        // se non ci sono copie rimangono settati con quelli originali, altrimenti a 1
                        if (Squares[r][c].Tile.HeightRows > 1 || Squares[r][c].Tile.WidthCols > 1)
                        {
                            int checkRows = Squares[r][c].Tile.HeightRows;
                            int checkCols = Squares[r][c].Tile.WidthCols;

                            // per allineare i salvataggi dei livelli precedenti rispetto agli attuali
                            if (Squares[r][c].Tile.Rotation == 90 || Squares[r][c].Tile.Rotation == 270)
                            {
                                checkRows = Squares[r][c].Tile.WidthCols;
                                checkCols = Squares[r][c].Tile.HeightRows;
                            }

                            // Offsets step by 2 to skip separators. The end bound is origin +
                            // (size-1)*2, so a size of 3 covers origin, +2 and +4.
                            for (int rr = r; rr <= r + ((checkRows - 1) * 2); rr += 2)
                            {
                                for (int rc = c; rc <= c + ((checkCols - 1) * 2); rc += 2)
                                {
                                    if (rr != r || rc != c)
                                    {
                                        // Footprint cells past the end of a ragged row or of the
                                        // grid are skipped.
                                        if (rr < Squares.Length && rc < Squares[rr].Length)
                                        {
                                            // nel caso ci siano copie le faccio correttamente
                                            if (!XQGameContext.HasClonedTiles)
                                            {
                                                Squares[rr][rc].Tile = Squares[r][c].Tile;
                                            }
                                            // altrimenti faccio delle copie "normali" da nulla
                                            else
                                            {
                                                Squares[rr][rc].Tile = Squares[r][c].Tile.CreateClone(rr, rc);
                                            }
                                        }
                                    }
                                }
                            }

                            // nel caso cicli le corrispondenze le devo unificare per tutte le matrici di ogni item
                            if (XQGameContext.HasClonedTiles)
                            {
                                // per sicurezza risetto queste dimensioni a 1, che è la condizione originale desiderata
                                Squares[r][c].Tile.HeightRows = 1;
                                Squares[r][c].Tile.WidthCols = 1;
                            }
                        }
                    }

                    //-----------------------------
                    // aggiornamento delle dimensioni degli item
                    //-----------------------------
                    if (Squares[r][c].Item != null && Squares[r][c].Item.Row == r && Squares[r][c].Item.Col == c)
                    {
                        // setta correttamente ogni corrispondenza vuota per un item multiplo
                        if (Squares[r][c].Item.HeightRows > 1 || Squares[r][c].Item.WidthCols > 1)
                        {
                            int checkRows = Squares[r][c].Item.HeightRows;
                            int checkCols = Squares[r][c].Item.WidthCols;

                            // per allineare i salvataggi dei livelli precedenti rispetto agli attuali
                            if (Squares[r][c].Item.Rotation == 90 || Squares[r][c].Item.Rotation == 270)
                            {
                                checkRows = Squares[r][c].Item.WidthCols;
                                checkCols = Squares[r][c].Item.HeightRows;
                            }

                            for (int rr = r; rr <= r + ((checkRows - 1) * 2); rr += 2)
                            {
                                for (int rc = c; rc <= c + ((checkCols - 1) * 2); rc += 2)
                                {
                                    if (rr != r || rc != c)
                                    {
                                        if (rr < Squares.Length && rc < Squares[rr].Length)
                                        {
                                            // Items are always shared by reference, even in cloned
                                            // mode. IsClonedItem(r, c) tells the copies apart by
                                            // their position.
                                            Squares[rr][rc].Item = Squares[r][c].Item;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Elimina i riferimenti agli oggetti clonati.
        /// </summary>
        public void PrepareForSave()
        {
            // This pass shrinks the saved grid. Empty tiles and separators without items become
            // null, and RestoreSquares recreates them as non-border empty tiles and plain
            // separators. Shared tile and item references outside their origin are dropped, and
            // FinalizeSquares rebuilds them after loading.
            for (int r = 0; r < Squares.Length; r++)
            {
                for (int c = 0; c < Squares[r].Length; c++)
                {
                    // se è un porta vuota non serve salvarla
                    if (Squares[r][c] != null && Squares[r][c].SquareType == LevelSquare.SquareTypes.Normal)
                    {
                        // A Normal square with no tile, or with an empty tile, holds nothing worth
                        // saving.
                        if (Squares[r][c].Tile == null || Squares[r][c].Tile.TileType == XQConsts.LevelTileTypes.empty)
                        {
                            Squares[r][c] = null;
                            continue;
                        }
                    }

                    // elimino anche eventuali corridoi vuoti
                    // ma solo se non sono perchè sono stati cancellati degli item
                    if (Squares[r][c] != null && Squares[r][c].SquareType == LevelSquare.SquareTypes.Separator && Squares[r][c].Item == null)
                    {
                        Squares[r][c] = null;
                        continue;
                    }

                    if (Squares[r][c] != null)
                    {
                        // elimina eventuali riferimenti a copie dei tiles
                        if (!XQGameContext.HasClonedTiles && Squares[r][c].Tile != null && (Squares[r][c].Tile.Row != r || Squares[r][c].Tile.Col != c))
                        {
                            Squares[r][c].Tile = null;
                        }

                        // elimina eventuali riferimenti a copie degli items
                        if (Squares[r][c].Item != null && Squares[r][c].Item.IsClonedItem(r, c))
                        {
                            Squares[r][c].Item = null;
                        }
                    }
                }
            }
        }

        #endregion




        #region Gestione Gioco

        protected void OnSquareTapped(LevelSquare square, float waitTime)
        {
            try
            {
                // Taps are ignored outside the player's turn. Any exception goes to the scene's
                // handler so a tap cannot break the frame.
                bool isPlayerTurn = GameScene.Instance.IsPlayerTurn();
                if (isPlayerTurn)
                {
                    // spell lanciato su caster o target (presumibilmente anche su stesso hero selezionato)
                    if (square.Character != null && square.Character.IsPlaying && square.HighlightStatus == LevelSquare.HighlightStatuses.Spell)
                    {
                        GameScene.Instance.CastSpellOnTarget(square.Character);
                    }
                    // scelto il target da destinare per un oggetto passabile
                    else if (square.Character != null && square.Character.IsPlaying && square.HighlightStatus == LevelSquare.HighlightStatuses.ItemPass)
                    {
                        GameScene.Instance.PassItemToTarget(square.Character);
                    }
                    // seleziona un altro personaggio come attivo
                    else if (square.Character != null && square.Character.IsPlaying && (!square.Character.IsMonster || ((Enemy)square.Character).IsInPlay))
                    {
                        GameScene.Instance.SelectCharacter(square.Character, false);
                    }
                    // effettua il movimento di un'azione
                    else if (square.HighlightStatus == LevelSquare.HighlightStatuses.Movement)
                    {
                        // A disabled exit swallows the tap with no move. Exits are disabled while
                        // a boss or a special item still blocks winning.
                        if (square.Item != null && square.Item.ItemType == XQConsts.LevelItemTypes.exit)
                        {
                            if (!square.Item.IsExitDisabled)
                            {
                                GameScene.Instance.MoveCharacter(square);
                            }
                        }
                        else
                        {
                            GameScene.Instance.MoveCharacter(square);
                        }
                    }
                    // con spell o item evidenziati un tocco altrove ripristina le azioni del personaggio selezionato
                    else if (HighlightStatus == LevelHighlightStatuses.Spells || HighlightStatus == LevelHighlightStatuses.Items)
                    {
                        if (GameScene.Instance.SelectedHero != null)
                        {
                            HighlightPlayerActions(GameScene.Instance.SelectedHero);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                GameScene.Instance.HandleException(e);
            }
        }

        protected void OnSquareDoubleTapped(LevelSquare square)
        {
            try
            {
                bool isPlayerTurn = GameScene.Instance.IsPlayerTurn();
                if (isPlayerTurn)
                {
                    // attacco singolo vicino
                    if (square.HighlightStatus == LevelSquare.HighlightStatuses.Attack || 
                        square.HighlightStatus == LevelSquare.HighlightStatuses.RangeAttack ||
                        square.HighlightStatus == LevelSquare.HighlightStatuses.WandAttack)
                    {
                        if (square.Character != null && square.Character.IsPlaying && square.Character.IsMonster)
                        {
                            GameScene.Instance.AttackEnemy(square.Character, LevelHelper.GetAttackAnimationByHighlight(square.HighlightStatus), LevelHelper.GetAttackTypeByHighlight(square.HighlightStatus));
                        }
                    }
                    // esplora tesoro vicino
                    else if (square.HighlightStatus == LevelSquare.HighlightStatuses.Search || square.HighlightStatus == LevelSquare.HighlightStatuses.SearchFull || square.HighlightStatus == LevelSquare.HighlightStatuses.Key)
                    {
                        if (LevelHelper.IsSearchableItem(square.Item))
                        {
                            GameScene.Instance.SearchItem(square.Item);
                        }
                    }
                    // in questo momento non è possibile disarmare perchè non visibile, il secondo controllo è di sicurezza
                    else if (square.HighlightStatus == LevelSquare.HighlightStatuses.Disarm)
                    {
                        if (LevelHelper.IsItemTrap(square.Item) && square.Item.IsVisibleToHeroes)
                        {
                            GameScene.Instance.DisarmTrap(square.Item);
                        }
                    }
                    // forziere o porta bloccato da una chiave
                    else if (square.HighlightStatus == LevelSquare.HighlightStatuses.Lock)
                    {
                        GameScene.Instance.ShowToastMessage(XRes.GetString("gameChestLocked"), 2.0f, true);
                    }
                }
            }
            catch (System.Exception e)
            {
                GameScene.Instance.HandleException(e);
            }
        }

        /// <summary>
        /// Rimuove la vita di un character.
        /// </summary>
        public bool RemoveCharacterLife(LevelCharacter character, LevelCharacter attacker, int removeAmount, string attackerAnimation)
        {
            character.RemoveHealthPoints(attacker, removeAmount, attackerAnimation);
            // Zero damage skips the level check and the stats refresh. The death state is still
            // returned, so the caller can react to a kill.
            if (removeAmount > 0)
            {
                CheckLevel(character);
            }

            if (removeAmount > 0 && character.IsPlaying)
            {
                GameScene.Instance.UpdateCharStatsOnly(character);
            }

            return !character.IsPlaying;
        }

        /// <summary>
        /// Verifica eventuali stati finali del livello.
        /// </summary>
        public void CheckLevel(LevelCharacter changedCharacter)
        {
            // verifica se tutti i nemici sono morti
            for (int i = PlayingEnemies.Count - 1; i >= 0; i--)
            {
                Enemy enemy = PlayingEnemies[i];
                if (enemy.Status == XQConsts.CharStatuses.Dead)
                {
                    Squares[enemy.Row][enemy.Col].Character = null;
                    enemy.IsInPlay = false;
                    PlayingEnemies.RemoveAt(i);

                    if (PlayingEnemies.Count == 0)
                    {
                        GameScene.Instance.AllEnemiesKilled();
                    }
                }
            }

            // rimuove i personaggi morti o usciti dal livello
            foreach (LevelCharacter hero in Heroes)
            {
                // IsRemovedFromLevel makes each dead or exited hero clear its square only once.
                if (!hero.IsRemovedFromLevel)
                {
                    if (hero.Status == XQConsts.CharStatuses.Dead || hero.Status == XQConsts.CharStatuses.Exited)
                    {
                        Squares[hero.Row][hero.Col].Character = null;
                        hero.IsRemovedFromLevel = true;
                    }
                }
            }

            if (changedCharacter != null && !changedCharacter.IsPlaying)
            {
                GameScene.Instance.UnselectCharacter(changedCharacter);
                GameScene.Instance.UpdateHeroesList();
            }

            CheckLevelComplete();
        }

        /// <summary>
        /// Verifica lo stato di completamento del livello.
        /// </summary>
        public void CheckLevelComplete()
        {
            bool atLeastOneHeroExited = false;
            bool atLeastOneHeroLeftAlive = false;

            // The lock guards only against other locks on Heroes. These methods run on Unity's
            // main thread.
            lock (Heroes)
            {
                // Only true heroes count, not summoned creatures. The loop stops at the first hero
                // still alive. The level ends only when no hero is left on the board: it is won if
                // someone exited, and lost if everyone died.
                foreach (LevelCharacter hero in Heroes)
                {
                    if (hero.IsHero)
                    {
                        if (hero.Status == XQConsts.CharStatuses.Exited)
                        {
                            atLeastOneHeroExited = true;
                        }
                        else if (hero.Status != XQConsts.CharStatuses.Dead)
                        {
                            atLeastOneHeroLeftAlive = true;
                            break;
                        }
                    }
                }
            }

            if (!atLeastOneHeroLeftAlive)
            {
                if (atLeastOneHeroExited)
                {
                    GameScene.Instance.LevelCompleted();
                }
                else
                {
                    GameScene.Instance.LevelFailed();
                }
            }
        }

        /// <summary>
        /// Stabilisce se è ancora tra i nemici con cui scontrarsi.
        /// </summary>
        public bool HasPlayingEnemies()
        {
            if (PlayingEnemies != null)
            {
                lock (PlayingEnemies)
                {
                    for (int i = 0; i < PlayingEnemies.Count; i++)
                    {
                        if (PlayingEnemies[i].IsPlaying)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stabilisce se almeno un nemico si deve muovere in questo turno.
        /// </summary>
        public bool HasEnemiesPlayingTurn()
        {
            return (GetNextPlayingEnemyIndex() >= 0);
        }

        /// <summary>
        /// Restituisce l'indice del prossimo giocatore nella lista dei nemici attivi da eseguire nel turno corrente.
        /// </summary>
        public int GetNextPlayingEnemyIndex()
        {
            if (PlayingEnemies != null)
            {
                lock (PlayingEnemies)
                {
                    for (int i = 0; i < PlayingEnemies.Count; i++)
                    {
                        // An enemy acts only while playing, while it still has an attack or search
                        // action left, and when its turn is not skipped. Enemies that are done
                        // fall through, so repeated calls walk the list in order.
                        if (PlayingEnemies[i].IsPlaying && PlayingEnemies[i].HasAttackOrSearchActions() && !PlayingEnemies[i].IsTurnSkipped())
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Simula l'effetto di un turno cpu di tutti i nemici.
        /// </summary>
        public void BeginCpuTurn(bool isFromSavedGame)
        {
            // Turn setup runs on copies, because BeginTurn and EndTurn effects can add or remove
            // enemies from PlayingEnemies. A resumed save skips BeginTurn so start-of-turn effects
            // are not applied twice.
            if (GameScene.Instance.IsCpuHandled())
            {
                if (!isFromSavedGame)
                {
                    List<Enemy> enemyArray = GetPlayingEnemiesArrayCopy();
                    foreach (Enemy enemy in enemyArray)
                    {
                        if (enemy.IsPlaying)
                        {
                            enemy.BeginTurn(false);
                        }
                    }
                }

                ContinueCpuTurn();
            }
        }

        /// <summary>
        /// Termina il suo turno passando al successivo.
        /// </summary>
        public void ContinueCpuTurn()
        {
            if (GameScene.Instance.IsCpuHandled())
            {
                UnselectAllCharacters();
                ClearTileHighlights();

                int enemiesIndex = GetNextPlayingEnemyIndex();
                if (enemiesIndex >= 0)
                {
                    CurrentEnemy = PlayingEnemies[enemiesIndex];
                    StartFollowingEnemy();

                    CameraEngine.BeginCpuTurn();

                    GameScene.Instance.SelectCharacter(CurrentEnemy, false);
                    CurrentEnemy.IsSelected = true;
                    CurrentEnemy.AI.BeginTurn();

                    // Each enemy's action is scheduled CPU_THINK_TIME (0.35 s) later, after the
                    // camera has moved to it. The chain continues through enemy_MovementCompleted
                    // or the idle branch, and ContinueCpuTurn is called again until no enemy is
                    // left.
                    Invoke("ContinueCpuTurnAction", Level.CPU_THINK_TIME);
                }
                else
                {
                    EndCpuTurn();
                }
            }
        }

        /// <summary>
        /// Simula l'effetto di un turno cpu dell'eroe ospite in una partita multigiocatore.
        /// </summary>
        public void BeginMultiplayerGuestTurn()
        {
            UnselectAllCharacters();
            ClearTileHighlights();
            CameraEngine.BeginCpuTurn();
        }

        /// <summary>
        /// Termina il turno del cpu.
        /// </summary>
        protected void EndCpuTurn()
        {
            if (GameScene.Instance.IsCpuHandled())
            {
                List<Enemy> enemyArray = GetPlayingEnemiesArrayCopy();
                foreach (Enemy enemy in enemyArray)
                {
                    if (enemy.IsPlaying)
                    {
                        enemy.EndTurn(false);
                    }
                }

                GameScene.Instance.EndCpuTurn();
            }
        }

        public void ContinueCpuTurnAction()
        {
            if (GameScene.Instance.IsCpuHandled())
            {
                if (CurrentEnemy != null)
                {
                    // An enemy with nothing to do is marked as moved and attacked so
                    // GetNextPlayingEnemyIndex skips it. Without that, ContinueCpuTurn would pick
                    // the same enemy again with no end.
                    CurrentEnemy.AI.CalculateNextAction(this);
                    if (CurrentEnemy.AI.Status == AIEngine.AIStatuses.Move)
                    {
                        GameScene.Instance.MoveEnemy(CurrentEnemy);
                    }
                    else if (CurrentEnemy.AI.Status == AIEngine.AIStatuses.Attack || CurrentEnemy.AI.Status == AIEngine.AIStatuses.AttackRanged || CurrentEnemy.AI.Status == AIEngine.AIStatuses.AttackWand)
                    {
                        GameScene.Instance.AttackEnemy(CurrentEnemy, CurrentEnemy.AI.GetAttackTarget(), LevelHelper.GetAttackAnimationByAIStatus(CurrentEnemy.AI.Status), LevelHelper.GetAttackTypeByAIStatus(CurrentEnemy.AI.Status));
                    }
                    else if (CurrentEnemy.AI.Status == AIEngine.AIStatuses.Spell)
                    {
                        LevelCharacter target = CurrentEnemy.AI.GetAttackTarget();
                        // A spell with no target is cast on the enemy itself.
                        GameScene.Instance.CastEnemySpell(CurrentEnemy, target == null ? CurrentEnemy : target, CurrentEnemy.AI.GetCastingSpell());
                    }
                    else
                    {
                        // se non fa niente lo fermo senza avere animazioni da controllare
                        CurrentEnemy.SetMoveComplete();
                        CurrentEnemy.SetHasAttacked(false);
                        ContinueCpuTurn();
                    }
                }
                else
                {
                    ContinueCpuTurn();
                }
            }
        }

        /// <summary>
        /// Inizializza i limiti della telecamera per la mappa di gioco.
        /// </summary>
        public void InitCameraBounds()
        {
            try
            {
                // Example: 13 row arrays halve to 6 cells, plus MARGIN_TILES_COUNT gives 8, and at
                // 1.5 world units per cell that is 12. The size is then reduced by the tile set's
                // tiles-per-room. The width comes from row 0 only.
                int rows = Squares.Length;
                int cols = Squares[0].Length;

                // elimina valori dovuti ai separatori
                rows /= 2;
                cols /= 2;

                // considera il padding a sinistra e destra dovuto ai spazi nelle matrici
                rows += MARGIN_TILES_COUNT;
                cols += MARGIN_TILES_COUNT;

                // valori per la camera
                Vector2 mapSize = new Vector2(1.5f * cols, 1.5f * rows);
                // The centre is half the size, with y negated, so the camera centre follows the
                // map's negative-z layout.
                Vector2 mapPosition = new Vector2(mapSize.x / 2, -mapSize.y / 2);

                // recupera i valori massimi della room da considerare per il perimetro
                int tilesPerRoom = LevelHelper.GetTilesPerRoom(XQGameContext.TileSetName);
                mapSize.x = mapSize.x - tilesPerRoom;
                mapSize.y = mapSize.y - tilesPerRoom;

                // imposta le proprietà per la camera
                RG_GameCamera.Config.Config config = CameraEngine.GetRTSConfig();
                config.SetVector2("GameConfig", "MapSize", mapSize);
                config.SetVector2("GameConfig", "MapCenter", mapPosition);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error calculating camera bounds:" + e);
            }
        }

        /// <summary>
        /// Azioni di inizio turno giocatore.
        /// </summary>
        public void BeginPlayerTurn(bool isFromSavedGame)
        {
            UnselectAllCharacters();
            ClearTileHighlights();

            bool isHeroSelected = false;
            // Enemy presence is read once before the loop, so every hero's BeginTurn sees the same
            // value even if a turn effect changes it.
            bool isEnemyPlaying = HasPlayingEnemies();

            List<LevelCharacter> charsArray = GetHeroesArrayCopy();
            foreach (LevelCharacter character in charsArray)
            {
                if (character.IsPlaying && GameScene.Instance.IsCharacterSelectable(character))
                {
                    if (!isFromSavedGame)
                    {
                        // A hero whose turn is skipped is marked as moved and attacked straight
                        // away, so it has no actions left this turn.
                        character.BeginTurn(isEnemyPlaying);

                        if (character.IsTurnSkipped())
                        {
                            character.SetMoveComplete();
                            character.SetHasAttacked(false);
                        }
                    }

                    // The first selectable hero still playing is auto-selected, and the camera
                    // follows from it.
                    if (!isHeroSelected)
                    {
                        isHeroSelected = true;
                        GameScene.Instance.SelectCharacter(character, true);
                    }
                }
            }

            CameraEngine.BeginPlayerTurn();
        }

        /// <summary>
        /// Azioni di fine turno.
        /// </summary>
        public void EndPlayerTurn()
        {
            // The turn counter goes up before the heroes' EndTurn effects run, so those effects
            // see the new turn number.
            CurrentTurn++;
            bool isEnemyPlaying = HasPlayingEnemies();

            List<LevelCharacter> charsArray = GetHeroesArrayCopy();
            foreach (LevelCharacter character in charsArray)
            {
                if (character.IsPlaying && GameScene.Instance.IsCharacterSelectable(character))
                {
                    character.EndTurn(isEnemyPlaying);
                }
            }

            XQContext.StatsIncreaseTurns();
        }

        /// <summary>
        /// Gestisce eventuali effetti collaterali di un attacco riuscito.
        /// </summary>
        public void HandleSuccessfulAttackEffects(LevelCharacter attacker, LevelCharacter defender, int damageAmount, string attackerAnimation)
        {
            // l'attaccante viene guarito in base al suo potere
            if (attacker.Equipments != null)
            {
                foreach (GameCardEquipment equipment in attacker.Equipments)
                {
                    if (equipment.Effect.IncreaseLifeOnAttack > 0)
                    {
                        attacker.IncreaseCurrentHealthPoints(equipment.Effect.IncreaseLifeOnAttack, true);
                    }
                }
            }

            // danno collaterale su alleati
            int nearDamagePct = attacker.GetDamageToNearPct();
            if (nearDamagePct > 0)
            {
                // Splash damage to characters next to the defender: 7 damage at 30% gives 2.1,
                // which becomes 2. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2. A
                // result of 0 does nothing.
                int nearDamageAmount = Convert.ToInt32((damageAmount / 100.0f) * (float)nearDamagePct);
                if (nearDamageAmount > 0)
                {
                    // With getMonsters = true, this hits monsters around the defender, diagonals
                    // included, and skips the defender itself.
                    List<LevelCharacter> allies = GetAdiacentChars(defender, true);
                    if (allies != null && allies.Count > 0)
                    {
                        foreach (LevelCharacter ally in allies)
                        {
                            RemoveCharacterLife(ally, attacker, nearDamageAmount, attackerAnimation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gestisce eventuali effetti collaterali di un attacco riuscito.
        /// </summary>
        public void HandleSuccessfulSpellEffects(LevelCharacter caster, LevelCharacter target, string casterAnimation)
        {
            // l'attaccante viene guarito in base al suo potere
            if (caster.Equipments != null)
            {
                foreach (GameCardEquipment equipment in caster.Equipments)
                {
                    if (equipment.Effect.IncreaseLifeOnSpell > 0)
                    {
                        caster.IncreaseCurrentHealthPoints(equipment.Effect.IncreaseLifeOnSpell, true);
                    }
                }
            }
        }

        /// <summary>
        /// Centra la camera su un character specifico.
        /// </summary>
        public void CenterOnCharacter(LevelCharacter character)
        {
            try
            {
                if (character != null && character.Visual != null && character.Visual.transform != null)
                {
                    // The camera follows the transform, not a fixed point, so it tracks the
                    // character as it moves.
                    CameraManager.Instance.SetCameraTarget(character.Visual.transform);
                }
            }
            catch (System.Exception err)
            {
                Debug.LogError("Error in CenterOnCharacter: " + err);
            }
        }

        /// <summary>
        /// Inizia a seguire un nemico specifico con la camera.
        /// </summary>
        public void StartFollowingEnemy()
        {
            try
            {
                if (CurrentEnemy != null)
                {
                    CenterOnCharacter(CurrentEnemy);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Termina di seguire un character specifico con la camera se era in "following" su quello.
        /// </summary>
        public void StopFollowingCharacter(LevelCharacter character)
        {
            try
            {
                // The camera target is cleared only when it still points to this character, so
                // following someone else is not stopped.
                if (character != null && 
                    character.Visual != null && character.Visual.gameObject.transform != null && 
                    CameraManager.Instance.CameraTarget == character.Visual.transform)
                {
                    CameraManager.Instance.SetCameraTarget(null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deseleziona tutti i personaggi.
        /// </summary>
        public void UnselectAllCharacters()
        {
            UnselectAllCharacters(true, true);
        }

        /// <summary>
        /// Deseleziona tutti i personaggi.
        /// </summary>
        public void UnselectAllCharacters(bool unselectHeroes, bool unselectEnemies)
        {
            // Enemies includes undiscovered and dead ones, so every selection flag is cleared.
            if (unselectHeroes)
            {
                foreach (LevelCharacter hero in Heroes)
                {
                    hero.IsSelected = false;
                }
            }
            if (unselectEnemies)
            {
                foreach (LevelCharacter enemy in Enemies)
                {
                    enemy.IsSelected = false;
                }
            }
        }

        #endregion




        #region Gestione Highlights

        /// <summary>
        /// Tipo delle evidenziazioni attuali.
        /// </summary>
        private LevelHighlightStatuses HighlightStatus = LevelHighlightStatuses.None;

        /// <summary>
        /// Pulisce tutte le evidenziazioni correnti.
        /// </summary>
        public void ClearTileHighlights()
        {
            // Resetting MoveDistance to 0 on every square is required before any new movement
            // flood fill.
            HighlightStatus = LevelHighlightStatuses.None;
            GameScene.Instance.HighlightsCleared();

            for (int r = 0; r < Squares.Length; r++)
            {
                for (int c = 0; c < Squares[r].Length; c++)
                {
                    if (Squares[r][c] != null)
                    {
                        Squares[r][c].MoveDistance = 0;
                        Squares[r][c].HighlightStatus = LevelSquare.HighlightStatuses.None;
                        Squares[r][c].HighlightPath = null;
                    }
                }
            }
        }

        /// <summary>
        /// Verifica gli highlights degli stati di azione correnti del character a prescindere dai movimenti possibili e li imposta come aree di movimento attive.
        /// Se il character non è abilitato all'azione non evidenzia nulla.
        /// </summary>
        public void HighlightPlayerActions(LevelCharacter character)
        {
            ClearTileHighlights();

            if (GameScene.Instance.IsCharacterSelectable(character))
            {
                // se ha ancora mosse le calcolo
                if (character.IsMovementAllowed())
                {
                    HighlightCharacterMovements(character, character.CurrentMovementSteps);
                }

                // evidenzia gli attacchi possibili, sovrascrivendo le caselle senza attacco
                HighlightPlayerAttacks(character);
                HighlightStatus = LevelHighlightStatuses.Actions;
            }
        }

        /// <summary>
        /// Evidenzia le azioni spell del character, restituisce flag se ci sono spell castabili.
        /// </summary>
        public bool HighlightSpellTargets(LevelCharacter character, GameCardSpell spell)
        {
            // count rises only when a square's highlight changes, so a square that appears twice
            // in the candidate list is counted once.
            int count = 0;
            ClearTileHighlights();

            List<int[]> highlightSquares = new List<int[]>();

            if (spell.Area == GameCardSpell.SpellAreas.Melee)
            {
                // Melee spells use the orthogonal neighbours with a crossable separator. Other
                // areas use a visibility-filtered square range of AreaSize tiles, which includes
                // the caster.
                highlightSquares = GetAdiacentSquares(character.Row, character.Col, false);
            }
            else
            {
                highlightSquares = GetVisibleSquaresAtDistance(character, spell.AreaSize, true);
            }

            // per filtrare i target che superano l'altezza del caster (tipo attraverso un muro verticale)
            Transform tCaster = Squares[character.Row][character.Col].Character.Visual.transform;
            // Both ends of the line are set to y = 0.5. A wall or item collider on the mask
            // between the two characters then blocks non-melee targets, whatever the sprites'
            // heights.
            Vector3 casterLocation = new Vector3(tCaster.position.x, 0.5f, tCaster.position.z);

            int raycastMask = GetRaycastLayerMask();
            foreach (int[] square in highlightSquares)
            {
                int row = square[0];
                int col = square[1];
                // Squares from the range scan may lie outside the grid, so bounds are checked
                // before indexing.
                if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length &&
                    LevelHelper.IsSpellTarget(spell, character, Squares[row][col].Character))
                {
                    Transform tTarget = Squares[row][col].Character.Visual.transform;
                    Vector3 targetLocation = new Vector3(tTarget.position.x, 0.5f, tTarget.position.z);

                    // se il target è raggiungibile camminando attraverso locazioni visibili
                    if ((spell.Area == GameCardSpell.SpellAreas.Melee || !Physics.Linecast(casterLocation, targetLocation, raycastMask, QueryTriggerInteraction.Ignore)))
                    {
                        // la castabilità dello spell diventa diversa in maniera specifica in base al target
                        if (character.IsMonster)
                        {
                            if (Squares[row][col].HighlightStatus != LevelSquare.HighlightStatuses.EnemySpell)
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.EnemySpell;
                                count++;
                            }
                        }
                        else if (spell.Effect.JumpAndBackstabEnemy > 0)
                        {
                            if (IsBackSquareFreeToMove(row, col) && Squares[row][col].HighlightStatus != LevelSquare.HighlightStatuses.Spell)
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Spell;
                                count++;
                            }
                        }
                        else
                        {
                            if (Squares[row][col].HighlightStatus != LevelSquare.HighlightStatuses.Spell)
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Spell;
                                count++;
                            }
                        }
                    }
                }
            }

            // se trova almeno un target castabile e il player è attivo lo rende effettivamente castabile
            if (count > 0 && !character.IsMonster)
            {
                HighlightStatus = LevelHighlightStatuses.Spells;
            }

            return (count > 0);
        }

        /// <summary>
        /// Aggiorna i valori per la camera in base a delle nuove impostazioni.
        /// </summary>
        public void HighlightSettingsUpdated()
        {
        }

        /// <summary>
        /// Recupera la casella retrostante ad un mostro che si voglia far rincorrere.
        /// </summary>
        protected int[] GetBackSquare(int row, int col)
        {
            // Returns {separator row, separator col, tile row, tile col} for the square behind the
            // character, opposite the way its sprite faces. Facing 90 gives the column - 2. Facing
            // -90 or 270 gives the column + 2. Facing 180 gives the row - 2. Any other angle gives
            // the row + 2. An empty square uses the row - 2.
            int dRow = 0;
            int dCol = 0;

            if (Squares[row][col].Character != null)
            {
                int frontHeroRotation = (int)Squares[row][col].Character.SpriteRotation;
                if (frontHeroRotation == 90)
                {
                    dCol = -2;
                }
                else if (frontHeroRotation == -90 || frontHeroRotation == 270)
                {
                    dCol = 2;
                }
                else if (frontHeroRotation == 180)
                {
                    dRow = -2;
                }
                else
                {
                    dRow = 2;
                }
            }
            else
            {
                dRow = -2;
            }

            // Half the offset lands on the separator between the two tiles. Example: (6,6) facing
            // 90 gives {6,5,6,4}.
            return new int[] { row + (dRow / 2), col + (dCol / 2), row + dRow, col + dCol };
        }

        /// <summary>
        /// Verifica se lasicia stare un nemico sia retrostante per deridere l'eroe.
        /// </summary>
        protected bool IsBackSquareFreeToMove(int row, int col)
        {
            if (Squares[row][col].Character != null)
            {
                // questo mostro deve essere girato verso un corridoio per eseguire l'azione speciale
                int[] backCoords = GetBackSquare(row, col);
                int sepRow = backCoords[0];
                int sepCol = backCoords[1];
                int movRow = backCoords[2];
                int movCol = backCoords[3];

                // The separator behind must have no blocking item, and the tile beyond must be
                // free for a hero to land on.
                if (LevelHelper.IsEmptySeparatorItem(Squares[sepRow][sepCol].Item))
                {
                    return IsSquareFreeToMove(movRow, movCol, true, false);
                }
            }

            return false;
        }

        /// <summary>
        /// Consente di saltare avanti con backstabbing.
        /// </summary>
        public void JumpAndBackstab(LevelCharacter caster, LevelCharacter target, int damageAmount, string animation)
        {
            // The list only ever holds the target's square, so the loop runs once and jumps only
            // to the square right behind the target.
            List<int[]> checkedSquares = new List<int[]>();

            checkedSquares.Add(new int[] { target.Row, target.Col });
            foreach (int[] coords in checkedSquares)
            {
                // questo mostro deve essere girato verso un corridoio per eseguire l'azione speciale
                int[] backCoords = GetBackSquare(coords[0], coords[1]);
                int movRow = backCoords[2];
                int movCol = backCoords[3];

                if (IsSquareFreeToMove(movRow, movCol, true, false))
                {
                    // questa sarebbe la parte jump
                    caster.JumpToLocation(new int[] { movRow, movCol });
                    caster.RotateTowards(target);
                    RemoveCharacterLife(target, caster, damageAmount, animation);
                    break;
                }
            }
        }

        /// <summary>
        /// Verifica se ci sono target destinati ad item vicino a un character.
        /// </summary>
        public bool HasItemTargets(LevelCharacter character)
        {
            if (character != null)
            {
                List<int[]> checkedSquares = GetAdiacentSquares(character.Row, character.Col, false);
                foreach (int[] coords in checkedSquares)
                {
                    int row = coords[0];
                    int col = coords[1];
                    if (row >= 0 && row < Squares.Length &&
                        col >= 0 && col < Squares[row].Length &&
                        Squares[row][col].Character != null &&
                        Squares[row][col].Character.IsPlaying &&
                        !Squares[row][col].Character.IsMonster &&
                        Squares[row][col].Character.HasSpaceForMoreItems())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Evidenzia le azioni item del character, restituisce flag se ci sono target item presenti.
        /// </summary>
        public bool HighlightItemTargets(LevelCharacter character)
        {
            bool found = false;

            if (character != null)
            {
                ClearTileHighlights();

                List<int[]> checkedSquares = GetAdiacentSquares(character.Row, character.Col, false);
                foreach (int[] coords in checkedSquares)
                {
                    int row = coords[0];
                    int col = coords[1];
                    if (row >= 0 && row < Squares.Length &&
                        col >= 0 && col < Squares[row].Length &&
                        Squares[row][col].Character != null &&
                        Squares[row][col].Character.IsPlaying &&
                        !Squares[row][col].Character.IsMonster &&
                        Squares[row][col].Character.HasSpaceForMoreItems())
                    {
                        Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.ItemPass;
                        found = true;
                    }
                }

                if (found)
                {
                    HighlightStatus = LevelHighlightStatuses.Items;
                }
            }

            return found;
        }

        /// <summary>
        /// Verifica le zone raggiungibili prossime ad un character definite dalle matrici intorno a lui.
        /// </summary>
        protected List<int[]> GetAdiacentSquares(int row, int col, bool diagonal)
        {
            // Each entry is {row, col, diagonal?1:0}. The test is made on the separator one index
            // away, but the entry points at the tile two indices away.
            List<int[]> addedSquares = new List<int[]>();

            // verticale sotto
            if (LevelHelper.IsSquareAccessible(Squares, row + 1, col))
            {
                addedSquares.Add(new int[] { row + 2, col, 0 });
            }

            // verticale sopra
            if (LevelHelper.IsSquareAccessible(Squares, row - 1, col))
            {
                addedSquares.Add(new int[] { row - 2, col, 0 });
            }

            // orizzontale destra
            if (LevelHelper.IsSquareAccessible(Squares, row, col + 1))
            {
                addedSquares.Add(new int[] { row, col + 2, 0 });
            }

            // orizzontale sinistra
            if (LevelHelper.IsSquareAccessible(Squares, row, col - 1))
            {
                addedSquares.Add(new int[] { row, col - 2, 0 });
            }

            // A diagonal needs an L-shaped route through two crossable separators, either first
            // along the row or first along the column, and the far corner must be visible. The
            // else-if adds each corner at most once.
            if (diagonal)
            {
                // diagonale basso a destra
                if (LevelHelper.IsSquareAccessible(Squares, row + 1, col) && LevelHelper.IsSquareAccessible(Squares, row + 2, col + 1) && LevelHelper.IsSquareVisible(Squares, row + 2, col + 2))
                    addedSquares.Add(new int[] { row + 2, col + 2, 1 });
                else if (LevelHelper.IsSquareAccessible(Squares, row, col + 1) && LevelHelper.IsSquareAccessible(Squares, row + 1, col + 2) && LevelHelper.IsSquareVisible(Squares, row + 2, col + 2))
                    addedSquares.Add(new int[] { row + 2, col + 2, 1 });

                // diagonale alto a destra
                if (LevelHelper.IsSquareAccessible(Squares, row - 1, col) && LevelHelper.IsSquareAccessible(Squares, row - 2, col + 1) && LevelHelper.IsSquareVisible(Squares, row - 2, col + 2))
                    addedSquares.Add(new int[] { row - 2, col + 2, 1 });
                else if (LevelHelper.IsSquareAccessible(Squares, row, col + 1) && LevelHelper.IsSquareAccessible(Squares, row - 1, col + 2) && LevelHelper.IsSquareVisible(Squares, row - 2, col + 2))
                    addedSquares.Add(new int[] { row - 2, col + 2, 1 });

                // diagonale basso a sinistra
                if (LevelHelper.IsSquareAccessible(Squares, row + 1, col) && LevelHelper.IsSquareAccessible(Squares, row + 2, col - 1) && LevelHelper.IsSquareVisible(Squares, row + 2, col - 2))
                    addedSquares.Add(new int[] { row + 2, col - 2, 1 });
                else if (LevelHelper.IsSquareAccessible(Squares, row, col - 1) && LevelHelper.IsSquareAccessible(Squares, row + 1, col - 2) && LevelHelper.IsSquareVisible(Squares, row + 2, col - 2))
                    addedSquares.Add(new int[] { row + 2, col - 2, 1 });

                // diagonale alto a sinistra
                if (LevelHelper.IsSquareAccessible(Squares, row - 1, col) && LevelHelper.IsSquareAccessible(Squares, row - 2, col - 1) && LevelHelper.IsSquareVisible(Squares, row - 2, col - 2))
                    addedSquares.Add(new int[] { row - 2, col - 2, 1 });
                else if (LevelHelper.IsSquareAccessible(Squares, row, col - 1) && LevelHelper.IsSquareAccessible(Squares, row - 1, col - 2) && LevelHelper.IsSquareVisible(Squares, row - 2, col - 2))
                    addedSquares.Add(new int[] { row - 2, col - 2, 1 });
            }

            // elimina tutte le mete vuote
            for (int i = addedSquares.Count - 1; i >= 0; i--)
            {
                int[] square = addedSquares[i];
                if (IsSquareEmpty(square[0], square[1]))
                {
                    addedSquares.RemoveAt(i);
                }
            }

            return addedSquares;
        }

        /// <summary>
        /// Evidenzia le azioni di attacco disponibili del character.
        /// </summary>
        protected void HighlightPlayerAttacks(LevelCharacter currentChar)
        {
            // The attack/search allowance is read once. It controls attack and disarm highlights,
            // and searching ignores it.
            bool isAttackAllowed = currentChar.HasAttackOrSearchActions();
            List<int[]> attackers = GetAdiacentSquares(currentChar.Row, currentChar.Col, currentChar.IsAttackDiagonalAllowed());
            foreach (int[] attacker in attackers)
            {
                int row = attacker[0];
                int col = attacker[1];
                bool isDiagonal = (attacker[2] == 1);

                if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
                {
                    // evidenziamento dei nemici attaccabili
                    if (isAttackAllowed && Squares[row][col].Character != null && Squares[row][col].Character.IsPlaying && Squares[row][col].Character.IsMonster && ((Enemy)Squares[row][col].Character).IsInPlay)
                    {
                        Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Attack;
                    }

                    // evidenziamento dei tesori esplorabili se visibili
                    // oppure manca la chiave visto che non è attivo con le diagonali
                    if (!isDiagonal && currentChar.IsHero && Squares[row][col].Item != null && !Squares[row][col].Item.HasBeenSearched && Squares[row][col].Item.IsVisibleToHeroes && !currentChar.IsTransformed)
                    {
                        LevelItem curSquareItem = Squares[row][col].Item;
                        if (LevelHelper.IsSearchableItem(curSquareItem))
                        {
                            // A chest or door that needs a key shows Lock when the character lacks
                            // a matching key, and Key when it has one. HighlightKeyType then holds
                            // the key type to show.
                            if (curSquareItem.RequiredKeyType > 0)
                            {
                                GameCardItem playerKey = currentChar.GetItemByRequiredKey(curSquareItem.RequiredKeyType);
                                if (playerKey == null)
                                {
                                    Squares[row][col].HighlightKeyType = curSquareItem.RequiredKeyType;
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Lock;
                                }
                                else
                                {
                                    Squares[row][col].HighlightKeyType = playerKey.KeyType;
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Key;
                                }
                            }
                            else if (currentChar.HasSpaceForMoreItems())
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Search;
                            }
                            else
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.SearchFull;
                            }

                            // flag semplice per le azioni possibili su item
                            GameScene.Instance.HighlightedSearchOrDisarm();
                        }
                        else if (LevelHelper.IsItemTrap(curSquareItem))
                        {
                            if (isAttackAllowed)
                            {
                                Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.Disarm;

                                // flag semplice per le azioni possibili su item
                                GameScene.Instance.HighlightedSearchOrDisarm();
                            }
                        }
                    }
                }
            }

            // attacchi ranged
            if (currentChar.IsAttackRangedAllowed())
            {
                HighlightPlayerRangedAttacks(currentChar);
            }
        }

        /// <summary>
        /// Evidenzia gli attacchi a distanza visibili e disponibili.
        /// </summary>
        public void HighlightPlayerRangedAttacks(LevelCharacter currentChar)
        {
            try
            {
                Transform tAttacker = Squares[currentChar.Row][currentChar.Col].Character.Visual.transform;
                Vector3 attackerLocation = new Vector3(tAttacker.position.x, 0.5f, tAttacker.position.z);

                int raycastMask = GetRaycastLayerMask();

                // Ranged targets are any visible square in range holding a character of the other
                // side. A square already marked for melee Attack keeps that mark.
                List<int[]> attackers = GetVisibleSquaresAtDistance(currentChar, currentChar.GetCurrentAttackRange(), false);
                foreach (int[] attacker in attackers)
                {
                    int row = attacker[0];
                    int col = attacker[1];

                    if (Squares[row][col].Character != null && Squares[row][col].Character.IsPlaying && (currentChar.IsMonster != Squares[row][col].Character.IsMonster))
                    {
                        Transform tDefender = Squares[row][col].Character.Visual.transform;
                        Vector3 defenderLocation = new Vector3(tDefender.position.x, 0.5f, tDefender.position.z);
                        // The wand or plain ranged highlight is chosen from the attacker's current
                        // weapon. Monsters get the Enemy* variants so the player sees that it is
                        // the AI's threat.
                        if (!Physics.Linecast(attackerLocation, defenderLocation, raycastMask, QueryTriggerInteraction.Ignore) && Squares[row][col].HighlightStatus != LevelSquare.HighlightStatuses.Attack)
                        {
                            if (currentChar.IsMonster)
                            {
                                if (currentChar.IsUsingWand())
                                {
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.EnemyWandAttack;
                                }
                                else
                                {
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.EnemyRangedAttack;
                                }
                            }
                            else
                            {
                                if (currentChar.IsUsingWand())
                                {
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.WandAttack;
                                }
                                else
                                {
                                    Squares[row][col].HighlightStatus = LevelSquare.HighlightStatuses.RangeAttack;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogDebug("ERROR: " + e);
            }
        }

        #endregion




        #region Gestione movimento

        /// <summary>
        /// Evidenzia il movimento di un character.
        /// </summary>
        public List<int[]> HighlightCharacterMovements(LevelCharacter character, int movementSteps)
        {
            // Breadth-first flood fill over tile squares, 2 indices per step. MoveDistance == 0
            // means not reached yet. This only works if highlights were cleared first, and every
            // caller shown calls ClearTileHighlights before this.
            List<int[]> mainTiles = new List<int[]>();

            // elenco visite, aperto col punto di partenza del character
            // ogni elemento indica dove può andare in base ai separatori, finché non trova altri separatori oppure il limite
            List<int[]> openSquares = new List<int[]>();
            openSquares.Add(new int[] { character.Row, character.Col });

            while (openSquares.Count > 0)
            {
                int[] curCoord = openSquares[0];
                int currentRow = curCoord[0];
                int currentCol = curCoord[1];

                openSquares.RemoveAt(0);

                // superata la distanza di movimento non procede ulteriormente
                if (Squares[currentRow][currentCol].MoveDistance >= movementSteps)
                {
                    continue;
                }

                // permette di attraversare i muri solo se è stata presa la relativa abilità
                bool isAllowPassWalls = character.CanPassWalls();
                bool isAllowPassEnemies = character.CanPassOverEnemies();

                // per verificare se alla fine il path recuperato sta sopra un proprio personaggio o target
                bool isOverAllyCharOut = false;
                bool isOverMovingHeroCharOut = false;
                bool isVisibleMoveOut = false;

                // controlli sui 4 lati della casella corrente
                List<int[]> addedSquares = new List<int[]>();
                // Each direction first checks that the separator one index away can be crossed and
                // that the tile two indices away is inside the grid. The > 1 and Length - 2 bounds
                // keep index ± 2 from going out of range.
                if (currentCol > 1)
                {
                    // se è consentito passare attraverso i muri o la casella intermedia è puro separatore senza itemmovimento
                    if (isAllowPassWalls || LevelHelper.IsEmptySeparatorItem(Squares[currentRow][currentCol - 1].Item))
                    {
                        if (IsMovementAllowed(character, currentRow, currentCol - 1, currentRow, currentCol - 2, isAllowPassWalls, isAllowPassEnemies, out isOverAllyCharOut, out isOverMovingHeroCharOut, out isVisibleMoveOut))
                        {
                            // Packed as {row, col, overAlly, overMovingHero, visible}. The three
                            // flags are kept per neighbour because the out parameters are
                            // overwritten by the next direction.
                            addedSquares.Add(new int[] { currentRow, currentCol - 2, isOverAllyCharOut ? 1 : 0, isOverMovingHeroCharOut ? 1 : 0, isVisibleMoveOut ? 1 : 0 });
                        }
                    }
                }

                if (currentRow > 1)
                {
                    // se è consentito passare attraverso i muri o la casella intermedia è puro separatore senza itemmovimento
                    if (isAllowPassWalls || LevelHelper.IsEmptySeparatorItem(Squares[currentRow - 1][currentCol].Item))
                    {
                        if (IsMovementAllowed(character, currentRow - 1, currentCol, currentRow - 2, currentCol, isAllowPassWalls, isAllowPassEnemies, out isOverAllyCharOut, out isOverMovingHeroCharOut, out isVisibleMoveOut))
                        {
                            addedSquares.Add(new int[] { currentRow - 2, currentCol, isOverAllyCharOut ? 1 : 0, isOverMovingHeroCharOut ? 1 : 0, isVisibleMoveOut ? 1 : 0 });
                        }
                    }
                }

                if (currentCol < Squares[currentRow].Length - 2)
                {
                    // se è consentito passare attraverso i muri o la casella intermedia è puro separatore senza item di movimento
                    if (isAllowPassWalls || LevelHelper.IsEmptySeparatorItem(Squares[currentRow][currentCol + 1].Item))
                    {
                        if (IsMovementAllowed(character, currentRow, currentCol + 1, currentRow, currentCol + 2, isAllowPassWalls, isAllowPassEnemies, out isOverAllyCharOut, out isOverMovingHeroCharOut, out isVisibleMoveOut))
                        {
                            addedSquares.Add(new int[] { currentRow, currentCol + 2, isOverAllyCharOut ? 1 : 0, isOverMovingHeroCharOut ? 1 : 0, isVisibleMoveOut ? 1 : 0 });
                        }
                    }
                }

                if (currentRow < Squares.Length - 2)
                {
                    // se è consentito passare attraverso i muri o la casella intermedia è puro separatore senza item di movimento
                    if (isAllowPassWalls || LevelHelper.IsEmptySeparatorItem(Squares[currentRow + 1][currentCol].Item))
                    {
                        if (IsMovementAllowed(character, currentRow + 1, currentCol, currentRow + 2, currentCol, isAllowPassWalls, isAllowPassEnemies, out isOverAllyCharOut, out isOverMovingHeroCharOut, out isVisibleMoveOut))
                        {
                            addedSquares.Add(new int[] { currentRow + 2, currentCol, isOverAllyCharOut ? 1 : 0, isOverMovingHeroCharOut ? 1 : 0, isVisibleMoveOut ? 1 : 0 });
                        }
                    }
                }

                // setta gli spostamenti di un passo per ogni casella recuperata che sia libera
                foreach (int[] newMove in addedSquares)
                {
                    int newRow = newMove[0];
                    int newCol = newMove[1];
                    isOverAllyCharOut = (newMove[2] == 1);
                    isOverMovingHeroCharOut = (newMove[3] == 1);
                    isVisibleMoveOut = (newMove[4] == 1);

                    if (newRow != character.Row || newCol != character.Col)
                    {
                        int checkedNewMD = Squares[newRow][newCol].MoveDistance;
                        int workingNewMD = Squares[currentRow][currentCol].MoveDistance + 1;
                        // A square is rewritten only the first time it is reached or on a strictly
                        // shorter route. Its path is its parent's path plus itself, so the stored
                        // path leaves out the start square.
                        if (checkedNewMD == 0 || workingNewMD < checkedNewMD)
                        {
                            Squares[newRow][newCol].MoveDistance = Squares[currentRow][currentCol].MoveDistance + 1;

                            // costriusce il movimento corrente
                            Squares[newRow][newCol].HighlightPath = new List<int[]>();
                            if (Squares[currentRow][currentCol].HighlightPath != null)
                            {
                                Squares[newRow][newCol].HighlightPath.AddRange(Squares[currentRow][currentCol].HighlightPath);
                            }
                            Squares[newRow][newCol].HighlightPath.Add(new int[] { newRow, newCol });

                            // nel caso di movimento su nemico alleato o su casella di movimento in atto non evidenzia
                            if (!isOverAllyCharOut)
                            {
                                if (!character.IsMonster)
                                {
                                    Squares[newRow][newCol].HighlightStatus = LevelSquare.HighlightStatuses.Movement;
                                    mainTiles.Add(new int[] { newRow, newCol });
                                }
                                // nel caso il path non vada su un hero evidenzia sempre i movimenti
                                else if (isOverMovingHeroCharOut)
                                {
                                    // se è l'unica casella rimasta verso cui spostarsi invece sbarra il movimento
                                    if ((Squares[newRow][newCol].HighlightPath.Count <= 1) ||
                                        (Squares[newRow][newCol].HighlightPath.Count > 1 && IsSquareFreeToMove(Squares[newRow][newCol].HighlightPath[Squares[newRow][newCol].HighlightPath.Count - 2], character.IsHero, character.IsEnemyBoss)))
                                    {
                                        Squares[newRow][newCol].HighlightStatus = LevelSquare.HighlightStatuses.EnemyMovement;
                                    }
                                    else if (Squares[newRow][newCol].HighlightStatus == LevelSquare.HighlightStatuses.None)
                                    {
                                        Squares[newRow][newCol].HighlightPath = null;
                                        Squares[newRow][newCol].MoveDistance = 0;
                                    }
                                }
                                else
                                {
                                    Squares[newRow][newCol].HighlightStatus = LevelSquare.HighlightStatuses.EnemyMovement;
                                }
                            }

                            // visita la prossima casella raggiungibile, solo se visibile oppure per i mostri
                            if (isVisibleMoveOut || character.IsMonster)
                            {
                                if (!isOverMovingHeroCharOut)
                                {
                                    openSquares.Add(newMove);
                                }
                            }
                        }
                    }
                } // for addedSquares
            } // while openSquares.Count > 0

            return mainTiles;
        }

        /// <summary>
        /// Verifica se una casella è libera, cioè non contiene personaggi, tile vuoti, nessun item oppure "attraversabile".
        /// </summary>
        protected bool IsSquareFreeToMove(int[] path, bool isHero, bool isBoss)
        {
            return IsSquareFreeToMove(path[0], path[1], isHero, isBoss);
        }

        /// <summary>
        /// Verifica se una casella è libera, cioè non contiene personaggi, tile vuoti, nessun item oppure "attraversabile".
        /// </summary>
        protected bool IsSquareFreeToMove(int row, int col, bool isHero, bool isBoss)
        {
            // Out-of-range coordinates count as blocked.
            if (row >= 0 && col >= 0 && row < Squares.Length && col < Squares[row].Length)
            {
                LevelSquare square = Squares[row][col];

                // se è vuoto non ci si posiziona mai nè controlla se un item è passabile in base al concetto
                if (square.Character == null && square.Tile != null && square.Tile.TileType != XQConsts.LevelTileTypes.empty)
                {
                    if (square.Item == null || LevelHelper.IsItemMovementAllowed(square, isHero))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Verifica se la casella destinazione è utilizzabile.
        /// Restituisce flag con status della casella per evidenziare alcuni stati del cammino in atto.
        /// </summary>
        protected bool IsMovementAllowed(LevelCharacter character, int sepRow, int sepCol, int tileRow, int tileCol,
                                         bool isAllowPassWalls, bool isAllowPassEnemies,
                                         out bool isOverAllyChar,
                                         out bool isOverHeroChar,
                                         out bool isVisibleArea)
        {
            // Ordering rule: a free destination comes first, then a square held by a character on
            // the same side (or an enemy that may be passed over), and last a monster reaching a
            // hero.
            bool isHeroMoving = false;

            isOverAllyChar = false;
            isOverHeroChar = false;
            isVisibleArea = Squares[tileRow][tileCol].IsVisibleToHeroes;

            // se è consentito passare attraverso i muri o la casella intermedia è puro separatore senza item di movimento
            // prima verifico se è una casella di movimento libera e la movimentazione tra caselle è ok
            // poi verifico se è una casella occupata ma dallo stesso tipo di personaggio o nemico passabile
            // infine verifico se un mostro sta passando sopra un eroe
            if (isAllowPassWalls || LevelHelper.IsEmptySeparatorItem(Squares[sepRow][sepCol].Item))
            {
                // verifica se la casella di destinazione è libera
                if (IsSquareFreeToMove(tileRow, tileCol, character.IsHero, character.IsEnemyBoss))
                {
                    // se l'eroe si sta muovendo su un item che rappresenta l'uscita consente di procedere solo per selezionarlo
                    // altrimenti non permette passaggi, anche vicino ad altri eroi ancora da calcolare, nonchè pericolosi
                    if (!character.IsMonster)
                    {
                        LevelSquare selSquare = Squares[tileRow][tileCol];
                        // A hero may always choose an exit, even when another hero is heading
                        // there.
                        if (selSquare.Item != null && selSquare.Item.ItemType == XQConsts.LevelItemTypes.exit)
                        {
                            return true;
                        }

                        // A free square that another hero is already heading to is reported as
                        // over an ally, so two heroes cannot pick the same end point.
                        lock (Heroes)
                        {
                            foreach (LevelCharacter hero in Heroes)
                            {
                                if (hero.IsMovementDestination(tileRow, tileCol))
                                {
                                    isOverAllyChar = true;
                                    return true;
                                }
                            }
                        }
                    }

                    return true;
                }
                // altrimenti controlla se sta camminando sopra un character
                else if (Squares[tileRow][tileCol].Character != null && character != Squares[tileRow][tileCol].Character)
                {
                    // movimento nello stesso verso (alleati tra loro o nemici tra loro)
                    if (character.IsMonster == Squares[tileRow][tileCol].Character.IsMonster || (isAllowPassEnemies && character.IsHero && Squares[tileRow][tileCol].Character.IsMonster))
                    {
                        // se il personaggio sulla casella è fermo la casella non è una destinazione valida
                        if (!Squares[tileRow][tileCol].Character.IsMoving())
                        {
                            isOverAllyChar = true;
                        }

                        // nel caso di movimento su casella destinazione di un altro eroe lo restituisce validato ma da ignorarsi
                        if (!character.IsMonster)
                        {
                            lock (Heroes)
                            {
                                foreach (LevelCharacter hero in Heroes)
                                {
                                    if (hero.IsMovementDestination(tileRow, tileCol))
                                    {
                                        isOverAllyChar = true;
                                        return true;
                                    }
                                }
                            }
                        }

                        return true;
                    }
                }

                // verifica se un mostro vuole passare sopra a un eroe
                if (character.IsMonster && IsOverHeroChar(character, tileRow, tileCol, out isHeroMoving))
                {
                    if (!isHeroMoving)
                    {
                        isOverHeroChar = true;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Verifica se un mostro passa sopra un character (eroe senza ulteriori valorizzazioni).
        /// </summary>
        protected bool IsOverHeroChar(LevelCharacter character, int row, int col, out bool isHeroMoving)
        {
            isHeroMoving = false;

            // Only non-monsters count here, which includes hero creatures.
            if (Squares[row][col].Character != null && !Squares[row][col].Character.IsMonster)
            {
                isHeroMoving = Squares[row][col].Character.IsMoving();
                return true;
            }

            return false;
        }

        #endregion




        #region Task Specifici Livello

        /// <summary>
        /// Effettua le verifiche sulle condizioni vittoriosa del livello.
        /// </summary>
        protected void CheckWinningConditions()
        {
            // The flags are rebuilt from the grid: any boss character or special item disables
            // exits. The row loop stops early once both have been found.
            IsBossRequiredToExitAndAlive = false;
            IsItemRequiredToExitAndToBeSearched = false;

            for (int r = 0; r < Squares.Length; r++)
            {
                for (int c = 0; c < Squares[r].Length; c++)
                {
                    if (Squares[r][c] != null && Squares[r][c].Character != null && Squares[r][c].Character.IsEnemyBoss)
                    {
                        IsBossRequiredToExitAndAlive = true;
                    }

                    if (Squares[r][c] != null && Squares[r][c].Item != null && Squares[r][c].Item.IsSpecial)
                    {
                        IsItemRequiredToExitAndToBeSearched = true;
                    }
                }

                if (IsBossRequiredToExitAndAlive && IsItemRequiredToExitAndToBeSearched)
                {
                    break;
                }
            }

            if (IsBossRequiredToExitAndAlive || IsItemRequiredToExitAndToBeSearched)
            {
                SetExitDisabled(true);
            }
            else
            {
                SetExitDisabled(false);
            }
        }

        /// <summary>
        /// Per migliorare la gradazione di completamento del livello rispetto al concetto che ammazzare i nemici non è necessario per il completamento.
        /// </summary>
        public void SetSpecialItemSearched()
        {
            // The exit opens again only when no boss requirement is left either.
            IsItemRequiredToExitAndToBeSearched = false;
            GameScene.Instance.SpecialItemFound();

            if (!IsBossRequiredToExitAndAlive && !IsItemRequiredToExitAndToBeSearched)
            {
                SetExitDisabled(false);
            }
        }

        /// <summary>
        /// Per migliorare la gradazione di completamento del livello rispetto al concetto che chiudere le uscite con i mostri non implica una sconfitta immediata del player.
        /// </summary>
        public void SetBossKilled(Enemy enemy)
        {
            // The boss flags are cleared before the exit check, so killing the boss opens the exit
            // unless a special item is still needed.
            IsBossInPlay = false;
            IsBossRequiredToExitAndAlive = false;
            GameScene.Instance.BossKilled(enemy);

            if (!IsBossRequiredToExitAndAlive && !IsItemRequiredToExitAndToBeSearched)
            {
                SetExitDisabled(false);
            }

            // Analytics failures are ignored so they cannot stop the kill from being handled.
            try
            {
                var eventName = "BossKilled";
                var parameters = new Dictionary<string, object>
                {
                    { "EnemyType", enemy.EnemyType.ToString() },
                    { "PlayerGold", XQContext.Slot.LevelStatus.PlayerGold }
                };
                LogHelper.LogEvent(eventName, parameters);
            }
            catch { }
        }

        /// <summary>
        /// Spegne o riaccende la '/uscita.
        /// </summary>
        public void SetExitDisabled(bool disabled)
        {
            for (int r = 0; r < Squares.Length; r++)
            {
                for (int c = 0; c < Squares[r].Length; c++)
                {
                    if (Squares[r][c] != null && Squares[r][c].Item != null && Squares[r][c].Item.ItemType == XQConsts.LevelItemTypes.exit)
                    {
                        Squares[r][c].Item.IsExitDisabled = disabled;
                    }
                }
            }
        }

        /// <summary>
        /// Imposta lo stato delle aree visibili per ogni eroe all'inizio del livello.
        /// </summary>
        public void CheckInitialVisibility()
        {
            // schermo la parte della mappa non visitata da nessuno dei personaggi
            foreach (LevelCharacter hero in Heroes)
            {
                CheckHeroesVisibility(hero);
            }
        }

        /// <summary>
        /// Recupera le zone visibili da un character.
        /// </summary>
        public List<int[]> GetCharVisibleSquares(LevelCharacter character)
        {
            List<int[]> visibleSquares = new List<int[]>();

            try
            {
                int row = character.Row;
                int col = character.Col;

                // se è in una room le visibili sono tutte quelle di una stanza
                if (Squares[row][col].Tile.TileType == XQConsts.LevelTileTypes.room)
                {
                    LevelTile tile = Squares[row][col].Tile;
                    int minRow = tile.Row - 1;
                    int minCol = tile.Col - 1;
                    int maxRow = tile.Row + ((tile.HeightRows - 1) * 2) + 1;
                    int maxCol = tile.Col + ((tile.WidthCols - 1) * 2) + 1;

                    for (int tr = minRow; tr <= maxRow; tr++)
                    {
                        for (int tc = minCol; tc <= maxCol; tc++)
                        {
                            visibleSquares.Add(new int[] { tr, tc });
                        }
                    }
                }
                // se è in un corridoio le visibili sono quelle lungo il corridoio
                else if (Squares[row][col].Tile.TileType == XQConsts.LevelTileTypes.path)
                {
                    // In a corridor, visibility is traced through four quadrants, one for each
                    // sign of row and column step.
                    CheckPathVisibility(visibleSquares, row, col, 1, 1);
                    CheckPathVisibility(visibleSquares, row, col, 1, -1);
                    CheckPathVisibility(visibleSquares, row, col, -1, 1);
                    CheckPathVisibility(visibleSquares, row, col, -1, -1);
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogDebug("Error getCharVisibleSquares:" + e);
            }

            return visibleSquares;
        }

        /// <summary>
        /// Verifica recursivamente i separatori ancora visibili per definire tutte le aree attraversabili e riferite a tile.
        /// </summary>
        private void CheckPathVisibility(List<int[]> visibleSquares, int row, int col, int rowIncr, int colIncr)
        {
            // ±9999 means no wall found yet. Each wall found narrows limitCol or limitRow, so rows
            // or columns scanned later cannot see past a wall an earlier one met. Each wall cell
            // or blocking separator is added itself, then the scan stops.
            int limitRow = (rowIncr > 0) ? 9999 : -9999;
            int limitCol = (colIncr > 0) ? 9999 : -9999;

            for (int tr = row; tr >= 0 && tr < Squares.Length; tr += rowIncr * 2)
            {
                if (tr != row)
                {
                    // separatore visibile antecedente il tile
                    int tSepR = tr - rowIncr;
                    if ((Squares[tSepR][col].SquareType == LevelSquare.SquareTypes.Separator && Squares[tSepR][col].Item != null) ||
                        (Squares[tr][col].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][col].Tile == null || Squares[tr][col].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][col].Item != null && Squares[tr][col].Item.ItemType == XQConsts.LevelItemTypes.block))))
                    {
                        visibleSquares.Add(new int[] { tSepR, col });
                        break;
                    }
                }

                for (int tc = col; tc >= 0 && tc < Squares[tr].Length && ((colIncr <= 0 && tc >= limitCol) || (colIncr > 0 && tc <= limitCol)); tc += colIncr)
                {
                    visibleSquares.Add(new int[] { tr, tc });

                    if ((Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Separator && Squares[tr][tc].Item != null) ||
                        (Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][tc].Tile == null || Squares[tr][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][tc].Item != null && Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.block))))
                    {
                        limitCol = tc;
                        break;
                    }
                }
            }

            for (int tc = col; tc >= 0 && tc < Squares[row].Length; tc += colIncr * 2)
            {
                if (tc != col)
                {
                    // separatore visibile antecedente il tile
                    int tSepC = tc - colIncr;
                    if ((Squares[row][tSepC].SquareType == LevelSquare.SquareTypes.Separator && Squares[row][tSepC].Item != null) ||
                        (Squares[row][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[row][tc].Tile == null || Squares[row][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[row][tc].Item != null && Squares[row][tc].Item.ItemType == XQConsts.LevelItemTypes.block))))
                    {
                        visibleSquares.Add(new int[] { row, tSepC });
                        break;
                    }
                }

                for (int tr = row; tr >= 0 && tr < Squares.Length && ((rowIncr <= 0 && tr >= limitRow) || (rowIncr > 0 && tr <= limitRow)); tr += rowIncr)
                {
                    visibleSquares.Add(new int[] { tr, tc });

                    if ((Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Separator && Squares[tr][tc].Item != null) ||
                        (Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][tc].Tile == null || Squares[tr][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][tc].Item != null && Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.block))))
                    {
                        limitRow = tr;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Verifica se una casella è libera, cioè non contiene personaggi, tile vuoti, oppure item item di movimento.
        /// </summary>
        protected bool IsSquareAllowedVisible(int row, int col)
        {
            if (XQGameContext.IsFogRemovedOnEmpty)
            {
                return true;
            }
            else
            {
                return (!IsSquareEmpty(row, col));
            }
        }

        /// <summary>
        /// Verifica se una casella è vuota.
        /// </summary>
        protected bool IsSquareEmpty(int row, int col)
        {
            LevelSquare square = Squares[row][col];
            if (square.Tile == null || square.Tile.TileType == XQConsts.LevelTileTypes.empty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Verifica se un target può colpire un personaggio in base al checkRange indicato.
        /// </summary>
        protected void CheckPathVisibility(List<int[]> visibleSquares, int row, int col, int rowIncr, int colIncr, int visibleRange)
        {
            int limitRow = (rowIncr > 0) ? 9999 : -9999;
            int limitCol = (colIncr > 0) ? 9999 : -9999;

            // The window is visibleRange tiles each way, given in grid indices (range * 2),
            // clamped to the grid. The max side is exclusive, hence + 1.
            int minRow = Math.Max(0, row - (visibleRange * 2));
            int maxRow = Math.Min(Squares.Length, row + 1 + (visibleRange * 2));
            int minCol = Math.Max(0, col - (visibleRange * 2));
            int maxCol = Math.Min(Squares[row].Length, col + 1 + (visibleRange * 2));

            for (int tr = row; tr >= minRow && tr < maxRow; tr += rowIncr * 2)
            {
                if (tr != row)
                {
                    // separatore visibile antecedente il tile
                    int tSepR = tr - rowIncr;
                    if ((Squares[tSepR][col].SquareType == LevelSquare.SquareTypes.Separator && Squares[tSepR][col].Item != null) ||
                        (Squares[tr][col].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][col].Tile == null || Squares[tr][col].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][col].Item != null && (Squares[tr][col].Item.ItemType == XQConsts.LevelItemTypes.block || Squares[tr][col].Item.ItemType == XQConsts.LevelItemTypes.holder_block)))))
                    {
                        visibleSquares.Add(new int[] { tSepR, col });

                        // nel caso il tile sia un blocco visibile da dietro nel caso di holder (sempre solo dietro)
                        if (Squares[tr][col].Item != null && Squares[tr][col].Item.ItemType == XQConsts.LevelItemTypes.holder_block)
                        {
                            visibleSquares.Add(new int[] { tr, col });
                        }

                        break;
                    }
                }

                for (int tc = col; tc >= minCol && tc < maxCol && ((colIncr <= 0 && tc >= limitCol) || (colIncr > 0 && tc <= limitCol)); tc += colIncr)
                {
                    visibleSquares.Add(new int[] { tr, tc });

                    if ((Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Separator && Squares[tr][tc].Item != null) ||
                        (Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][tc].Tile == null || Squares[tr][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][tc].Item != null && (Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.block || Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.holder_block)))))
                    {
                        limitCol = tc;

                        // nel caso il tile sia un blocco visibile da dietro nel caso di holder (sempre solo dietro)
                        if (tc + colIncr >= 0 && tc + colIncr < Squares[tr].Length && Squares[tr][tc + colIncr].Item != null && Squares[tr][tc + colIncr].Item.ItemType == XQConsts.LevelItemTypes.holder_block)
                        {
                            visibleSquares.Add(new int[] { tr, tc + colIncr });
                        }

                        break;
                    }
                }
            }

            for (int tc = col; tc >= minCol && tc < maxCol; tc += colIncr * 2)
            {
                if (tc != col)
                {
                    // separatore visibile antecedente il tile
                    int tSepC = tc - colIncr;
                    if ((Squares[row][tSepC].SquareType == LevelSquare.SquareTypes.Separator && Squares[row][tSepC].Item != null) ||
                        (Squares[row][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[row][tc].Tile == null || Squares[row][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[row][tc].Item != null && (Squares[row][tc].Item.ItemType == XQConsts.LevelItemTypes.block || Squares[row][tc].Item.ItemType == XQConsts.LevelItemTypes.holder_block)))))
                    {
                        visibleSquares.Add(new int[] { row, tSepC });

                        // nel caso il tile sia un blocco visibile da dietro nel caso di holder (sempre solo dietro)
                        if (Squares[row][tc].Item != null && Squares[row][tc].Item.ItemType == XQConsts.LevelItemTypes.holder_block)
                        {
                            visibleSquares.Add(new int[] { row, tc });
                        }

                        break;
                    }
                }

                for (int tr = row; tr >= minRow && tr < maxRow && ((rowIncr <= 0 && tr >= limitRow) || (rowIncr > 0 && tr <= limitRow)); tr += rowIncr)
                {
                    visibleSquares.Add(new int[] { tr, tc });

                    if ((Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Separator && Squares[tr][tc].Item != null) ||
                        (Squares[tr][tc].SquareType == LevelSquare.SquareTypes.Normal && (Squares[tr][tc].Tile == null || Squares[tr][tc].Tile.TileType == XQConsts.LevelTileTypes.empty || (Squares[tr][tc].Item != null && (Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.block || Squares[tr][tc].Item.ItemType == XQConsts.LevelItemTypes.holder_block)))))
                    {
                        limitRow = tr;

                        // nel caso il tile sia un blocco visibile da dietro nel caso di holder (sempre solo dietro)
                        if (tr + rowIncr >= 0 && tr + rowIncr < Squares.Length && Squares[tr + rowIncr][tc].Item != null && Squares[tr + rowIncr][tc].Item.ItemType == XQConsts.LevelItemTypes.holder_block)
                        {
                            visibleSquares.Add(new int[] { tr + rowIncr, tc });
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Verifica le aree visibili ai personaggi.
        /// </summary>
        public void CheckHeroesVisibility(LevelCharacter hero)
        {
            List<int[]> visibleSquares = GetCharVisibleSquares(hero);

            foreach (int[] coords in visibleSquares)
            {
                SetVisibleToHeroes(hero, coords[0], coords[1]);
            }
        }

        /// <summary>
        /// Mostra le caselle non visibili precedentemente.
        /// </summary>
        protected bool SetVisibleToHeroes(LevelCharacter hero, int row, int col)
        {
            if (row >= 0 && row < Squares.Length &&
                col >= 0 && col < Squares[row].Length)
            {
                // Each square is revealed only once. Because later calls return early, discovery
                // events for enemies and bosses fire only on the first reveal.
                if (!Squares[row][col].IsVisibleToHeroes)
                {
                    Squares[row][col].IsVisibleToHeroes = true;

                    if (Squares[row][col].Tile != null)
                    {
                        // Empty tiles show their fog change only on tile sets where fog clears
                        // over empty space, set from IsSeeThroughWalls in LoadLevelInfos.
                        if (XQGameContext.IsFogRemovedOnEmpty || Squares[row][col].Tile.TileType != XQConsts.LevelTileTypes.empty)
                        {
                            Squares[row][col].Tile.IsVisibleToHeroes = true;
                        }
                    }

                    if (Squares[row][col].Item != null)
                    {
                        LevelItem curItem = Squares[row][col].Item;
                        // Traps are never revealed by sight. They are shown only by search
                        // (SetSecretsVisibleToHeroes) or by being set off.
                        if (!LevelHelper.IsItemTrap(curItem))
                        {
                            curItem.IsVisibleToHeroes = true;

                            // nel caso dell'uscita rende visibili anche tutti i tile che occupa
                            if (curItem.ItemType == XQConsts.LevelItemTypes.exit)
                            {
                                int curRow = curItem.Row;
                                int curCol = curItem.Col;
                                int curHRows = curItem.HeightRows;
                                int curWCols = curItem.WidthCols;

                                for (int r = curRow; r <= curRow + ((curHRows - 1) * 2); r += 2)
                                {
                                    for (int c = curCol; c <= curCol + ((curWCols - 1) * 2); c += 2)
                                    {
                                        if (r < Squares.Length && c < Squares[r].Length && Squares[r][c].Tile != null)
                                        {
                                            Squares[r][c].Tile.IsVisibleToHeroes = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // nel caso ci sia un mostro ne aggiorna le informazioni
                    if (Squares[row][col].Character != null && !Squares[row][col].Character.IsHero)
                    {
                        Enemy enemy = (Enemy)Squares[row][col].Character;
                        // A monster is added to PlayingEnemies exactly when first seen. That is
                        // what brings it into the CPU turn order and the win check.
                        if (enemy.Status != XQConsts.CharStatuses.Dead && !enemy.IsVisibleToHeroes)
                        {
                            enemy.IsVisibleToHeroes = true;
                            enemy.IsInPlay = true;
                            PlayingEnemies.Add(enemy);

                            // visualizzo il dialogo del boss se solo allora pausa il gioco
                            if (enemy.IsEnemyBoss)
                            {
                                IsBossInPlay = true;
                                GameScene.Instance.BossDiscovered(enemy);
                            }
                            else
                            {
                                GameScene.Instance.EnemyDiscovered(enemy);
                            }
                        }
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Verifica se una casella è adeguata per spawnare mostri.
        /// </summary>
        protected bool IsSquareEmptyForSpawn(int row, int col)
        {
            // A spawn square must be an empty non-empty tile with no item and no character, and no
            // hero may be heading to it.
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length && Squares[row][col] != null && Squares[row][col].SquareType == LevelSquare.SquareTypes.Normal && Squares[row][col].Tile != null && Squares[row][col].Tile.TileType != XQConsts.LevelTileTypes.empty && Squares[row][col].Item == null && Squares[row][col].Character == null)
            {
                lock (Heroes)
                {
                    foreach (LevelCharacter hero in Heroes)
                    {
                        if (hero.IsMovementDestination(row, col))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Verifica se il character stesso può accorgersi dei passaggi segreti.
        /// </summary>
        protected void SetSecretsVisibleToHeroes(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length && Squares[row][col].Item != null)
            {
                // rende visibili eventuali porte segrete
                if (LevelHelper.IsItemSecretDoor(Squares[row][col].Item))
                {
                    if (!Squares[row][col].Item.IsVisibleToHeroes)
                    {
                        Squares[row][col].Item.IsVisibleToHeroes = true;
                    }

                    if (!Squares[row][col].Item.HasBeenSearched)
                    {
                        Squares[row][col].Item.SetHasBeenSearched();
                    }
                }
                else if (!Squares[row][col].Item.IsVisibleToHeroes)
                {
                    Squares[row][col].Item.IsVisibleToHeroes = true;

                    // rende visibili anche eventuali trappole
                    if (LevelHelper.IsItemTrap(Squares[row][col].Item))
                    {
                        AchievementContext.TrapDiscovered();

                        // nel caso sopra ci sia un mostro la fa scattare
                        if (Squares[row][col].Character != null && Squares[row][col].Character.IsMonster)
                        {
                            GameScene.Instance.TriggerTrap(Squares[row][col].Character, Squares[row][col].Item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Muove un character in base ad un highlight disponibile.
        /// </summary>
        public void MoveCharacter(LevelCharacter character, int row, int col)
        {
            // A one-step path to the given square is set up, bypassing the highlight search.
            LevelSquare square = Squares[row][col];
            square.HighlightPath = new List<int[]>();
            square.HighlightPath.Add(new int[] { row, col });

            MoveCharacter(character, square);
        }

        /// <summary>
        /// Muove un character in base ad un highlight disponibile.
        /// </summary>
        public void MoveCharacter(LevelCharacter character, LevelSquare square)
        {
            if (square.HighlightPath != null)
            {
                // The path is trimmed at hidden traps before the character starts walking.
                CalculateMovementRealPath(character, square.HighlightPath);
                character.MoveCharacter(square.HighlightPath);

                // fa muovere automaticamente gli altri eroi in gioco verso il punto raggiunto
                HandleFollowHero(character, square);
            }
        }

        /// <summary>
        /// Fa muovere in automatico eventuali personaggi dietro ad un personaggio.
        /// </summary>
        protected void HandleFollowHero(LevelCharacter character, LevelSquare square)
        {
            try
            {
                // verifica eventuali altri personaggi
                // ma solo se non ci sono nemici da affrontare
                if (GameScene.Instance.IsFollowHeroEnabled() && !HasPlayingEnemies())
                {
                    List<LevelCharacter> followCharacters = new List<LevelCharacter>();
                    foreach (LevelCharacter hero in Heroes)
                    {
                        if (hero.IsPlaying && !hero.IsMoving() && hero.CurrentMovementSteps > 0 && hero.CharId != character.CharId)
                        {
                            // Helpers must be within 12 grid indices (6 tiles) in each axis, may
                            // not be moving, and must have steps left.
                            int distanceCoord = Math.Max(Math.Abs(hero.Row - character.Row), Math.Abs(hero.Col - character.Col));
                            if (distanceCoord <= 12)
                            {
                                followCharacters.Add(hero);
                            }
                        }
                    }

                    foreach (LevelCharacter hero in followCharacters)
                    {
                        // Each follower's flood fill overwrites the shared highlight state, so the
                        // mover's own highlights are lost after this.
                        ClearTileHighlights();
                        List<int[]> allHighlights = HighlightCharacterMovements(hero, hero.CurrentMovementSteps);

                        // prima posizione fa parte del target
                        allHighlights.Add(new int[] { hero.Row, hero.Col });

                        int distanceCoordDep = -1;

                        int goRow = 0;
                        int goCol = 0;

                        if (allHighlights != null && allHighlights.Count > 0)
                        {
                            foreach (int[] highMove in allHighlights)
                            {
                                int row = highMove[0];
                                int col = highMove[1];

                                if (Squares[row][col].IsVisibleToHeroes)
                                {
                                    // Manhattan distance in grid indices to the square reached.
                                    // Only squares the heroes can see count.
                                    int distanceCoord = Math.Abs(row - square.Row) + Math.Abs(col - square.Col);
                                    if (distanceCoordDep < 0 || distanceCoord < distanceCoordDep)
                                    {
                                        distanceCoordDep = distanceCoord;
                                        goRow = row;
                                        goCol = col;
                                    }
                                }
                            }
                        }

                        // esegue il movimento del personaggio alla più breve delle distanze
                        if (distanceCoordDep > 0)
                        {
                            if (goRow != hero.Row || goCol != hero.Col)
                            {
                                LevelSquare squareToGo = Squares[goRow][goCol];
                                CalculateMovementRealPath(hero, squareToGo.HighlightPath);
                                hero.MoveCharacter(squareToGo.HighlightPath);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogDebug("Error: " + e);
            }
        }

        /// <summary>
        /// Per il movimento del personaggio tiene conto della presenza di trappole in conflitto col cammino.
        /// </summary>
        protected void CalculateMovementRealPath(LevelCharacter character, List<int[]> desiredPath)
        {
            // solo per gli eroi
            if (!character.IsMonster)
            {
                // -1 means no stopping trap was found. A positive value is the count of path
                // entries to keep.
                int trapIndexPath = -1;
                for (int i = 0; i < desiredPath.Count; i++)
                {
                    LevelSquare square = Squares[desiredPath[i][0]][desiredPath[i][1]];
                    if (square.Item != null && !square.Item.IsVisibleToHeroes && LevelHelper.IsItemActiveTrap(square.Item, character))
                    {
                        // The trap is marked for this character even when it can pass over traps,
                        // so the later trigger or auto-disarm can be matched to the mover.
                        square.Item.MarkedForTriggerByCharId = character.CharId.ToString();

                        // alcuni personaggi possono attraversarle tranquillamente
                        if (!character.CanPassOverTraps())
                        {
                            trapIndexPath = (i + 1);
                            break;
                        }
                    }
                }

                // The upper bound skips the trim when the trap is on the final square, since the
                // path already ends there.
                if (trapIndexPath > 0 && trapIndexPath < desiredPath.Count)
                {
                    for (int i = (desiredPath.Count - 1); i >= trapIndexPath; i--)
                    {
                        desiredPath.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Rimuove l'item trappola da un tile.
        /// </summary>
        public void RemoveTrap(LevelItem item, bool triggerAnimation)
        {
            int row = item.Row;
            int col = item.Col;

            if (Squares[row][col].Item != null)
            {
                if (triggerAnimation)
                {
                    // per far vedere l'animazione del funzionamento della trap
                    Squares[row][col].Item.IsVisibleToHeroes = true;
                    // Making the trap visible lets its trigger animation be seen. The item leaves
                    // the square either way.
                    Squares[row][col].Item.TriggerTrap();
                }
                else
                {
                    Squares[row][col].Item.RemoveFromParent();
                }

                Squares[row][col].Item = null;
            }
        }

        /// <summary>
        /// Rimuove l'item da un tile.
        /// </summary>
        public void RemoveItem(LevelItem item)
        {
            int row = item.Row;
            int col = item.Col;

            if (Squares[row][col].Item != null)
            {
                Squares[row][col].Item.RemoveFromParent();
                Squares[row][col].Item = null;
            }
        }

        /// <summary>
        /// Verifica tutte le porte segrete e i tesori visibili ai personaggi, cioè analogo al personaggio con l'abilità di percepire area dopo il movimento attivo.
        /// </summary>
        public List<int[]> SearchSecretsAndTreasures(LevelCharacter hero)
        {
            List<int[]> squareHits = null;
            if (XQGameContext.HasClonedTiles)
            {
                squareHits = GetCharVisibleSquares(hero);
            }
            else
            {
                squareHits = GetCharVisibleSquares(hero);
            }

            // rende evidenti gli elementi di porte o pezzi nascosti vicini al personaggio e tesori visibili
            foreach (int[] squareHit in squareHits)
            {
                SetSecretsVisibleToHeroes(squareHit[0], squareHit[1]);
            }

            // crea un effetto visivo particellare per ogni tile di tesori non controllati
            List<int[]> newSearchedTiles = new List<int[]>();
            foreach (int[] squareHit in squareHits)
            {
                // Effects are made only for squares not searched before that hold no item, or hold
                // an item that can be walked through. Squares are marked searched only after this
                // pass, so a room's squares all count as new during this call.
                if (Squares[squareHit[0]][squareHit[1]].Tile != null && !Squares[squareHit[0]][squareHit[1]].Tile.HasBeenSearchedTreasures)
                {
                    if (Squares[squareHit[0]][squareHit[1]].Item == null || LevelHelper.IsItemMovementAllowed(Squares[squareHit[0]][squareHit[1]], true))
                    {
                        // attiva anche i particellari per le aree aperte
                        Squares[squareHit[0]][squareHit[1]].CreateEffectSearch();
                        newSearchedTiles.Add(squareHit);
                    }
                }
            }

            // segna i tile come esplorati solo dopo aver creato gli effetti
            foreach (int[] squareHit in squareHits)
            {
                if (Squares[squareHit[0]][squareHit[1]].Tile != null)
                {
                    Squares[squareHit[0]][squareHit[1]].Tile.HasBeenSearched = true;
                    Squares[squareHit[0]][squareHit[1]].Tile.HasBeenSearchedTreasures = true;
                }
            }

            return newSearchedTiles;
        }

        /// <summary>
        /// Verifica se un character può esplorare la stanza in cui si trova o le zone attigue.
        /// </summary>
        public bool IsSearchSecretsOrTreasuresAllowed(LevelCharacter character)
        {
            if (Squares[character.Row][character.Col].Tile != null)
            {
                // nel caso ci siano copie consente ripetute ricerche
                if (XQGameContext.HasClonedTiles)
                {
                    return true;
                }
                // nel caso non ci siano copie nelle room si può ricercare solo se non esplorate in precedenza
                else if (Squares[character.Row][character.Col].Tile.TileType == XQConsts.LevelTileTypes.room)
                {
                    return (!Squares[character.Row][character.Col].Tile.HasBeenSearched || !Squares[character.Row][character.Col].Tile.HasBeenSearchedTreasures);
                }
                // nei corridoi o holder si può sempre esplorare ma solo le aree lì attorno
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Elimina l'effetto evocatore dalla creatura evocata.
        /// </summary>
        public int RemoveEvokedCreatures(string evokerCharId, List<string> skipCharIds, bool firstOnly)
        {
            int removeLife = 0;

            // prima elimina gli eventuali evocati
            if (HeroCreatures != null && HeroCreatures.Count > 0)
            {
                for (int i = HeroCreatures.Count - 1; i >= 0; i--)
                {
                    if (HeroCreatures[i].EvokerCharId == evokerCharId)
                    {
                        // Creatures listed in skipCharIds are spared. The value returned is the
                        // health of the last creature removed, or 0 if none was removed.
                        if (skipCharIds == null || !skipCharIds.Contains(HeroCreatures[i].CharId))
                        {
                            removeLife = HeroCreatures[i].CurrentHealthPoints;
                            // Damage equal to current health kills the creature through the normal
                            // path, so the level and win checks run.
                            RemoveCharacterLife(HeroCreatures[i], null, HeroCreatures[i].CurrentHealthPoints, null);

                            if (firstOnly)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return removeLife;
        }

        /// <summary>
        /// Recupera eventuali evocati da un evocatore.
        /// </summary>
        public List<Enemy> GetEvokedCreatures(string evokerCharId)
        {
            if (HeroCreatures != null && HeroCreatures.Count > 0)
            {
                // Returns null, not an empty list, when there are no hero creatures.
                return HeroCreatures.Where(x => (x.EvokerCharId == evokerCharId)).ToList();
            }

            return null;
        }

        /// <summary>
        /// Evoca una creatura vicino all'evocatore.
        /// </summary>
        public string EvokeCreature(string evokedCharId, LevelCharacter evokerChar, XQConsts.EnemiesTypes enemyType, int evokeTurns, List<string> targetEffects, string evokerAnimation)
        {
            // deve esserci almeno un'area vicina a lui per l'evocazione
            Enemy enemy = SpawnCreature(evokedCharId, evokerChar, enemyType, evokerChar.IsHero, 0.0f, evokerAnimation);
            if (enemy != null)
            {
                enemy.EvokerCharId = evokerChar.CharId;
                // A turn count of 0 or less is stored as -1.
                enemy.EvocationTurns = evokeTurns <= 0 ? -1 : evokeTurns;

                if (targetEffects != null)
                {
                    foreach (string effect in targetEffects)
                    {
                        GetSquareAtLocation(enemy.Row, enemy.Col).CreateParticle(evokerChar, effect, evokerAnimation);
                    }
                }
            }
            else if (evokerChar.IsHero)
            {
                GameScene.Instance.ShowToastMessage(XRes.GetString("gameNoRoomEvoked"), 2.0f, true);
            }

            return (enemy == null) ? null : enemy.CharId;
        }

        /// <summary>
        /// Evoca un essere nei paraggi.
        /// Restituisce la creatura creata.
        /// </summary>
        public Enemy SpawnCreature(string evokedCharId, LevelCharacter evokerChar, XQConsts.EnemiesTypes spawnEnemyType, bool isHeroCreature, float pctLifePoints, string evokerAnimation)
        {
            int[] spawnLocation = GetSpawnCreatureLocation(evokerChar);
            if (spawnLocation != null)
            {
                Enemy enemy = new Enemy(spawnEnemyType, spawnLocation[0], spawnLocation[1], isHeroCreature, false);
                if (!String.IsNullOrEmpty(evokedCharId))
                {
                    enemy.CharId = evokedCharId;
                }

                if (pctLifePoints > 0.0f)
                {
                    // Example: max 10 HP at 0.25 gives 2.5, which Convert.ToInt32 rounds to even,
                    // so 2. Math.Max keeps a spawn from starting at 0 HP. pctLifePoints of 0 keeps
                    // full health.
                    enemy.CurrentHealthPoints = Math.Max(1, Convert.ToInt32(enemy.GetMaxHealthPoints() * pctLifePoints));
                }

                // il creatore trasferisce i punti della creatura in modo permanente
                int increaseHP = evokerChar.GetIncreaseEvokedHP();
                if (increaseHP > 0)
                {
                    enemy.BaseHealthPoints += increaseHP;
                    enemy.CurrentHealthPoints += increaseHP;
                }

                // Hero creatures join Heroes, so they take player turns and count as allies for
                // targeting. Enemy spawns join PlayingEnemies directly, since they are visible as
                // soon as created.
                if (isHeroCreature)
                {
                    Heroes.Add(enemy);
                    HeroCreatures.Add(enemy);

                    GameScene.Instance.UpdateHeroesList();
                }
                else
                {
                    Enemies.Add(enemy);
                    PlayingEnemies.Add(enemy);
                }

                float delayTime = LevelHelper.GetCharacterAnimationLength(evokerChar, evokerAnimation);
                SpawnCreature(evokerChar, enemy, enemy.Row, enemy.Col, delayTime);
                return enemy;
            }

            return null;
        }

        /// <summary>
        /// Spawa creatura.
        /// </summary>
        public void SpawnCreature(LevelCharacter evokerChar, Enemy creature, int row, int col, float delayTime)
        {
            Squares[row][col].Character = creature;
            creature.LocationChanged += character_LocationChanged;
            creature.IsVisibleToHeroes = true;
            creature.IsInPlay = true;

            // The creature's appearance waits for the evoker's cast animation to finish.
            if (delayTime > 0.0f)
            {
                creature.SpawnDelayed(delayTime);
            }

            // BeginTurn runs at once so the new creature has this turn's action state.
            creature.BeginTurn(false);
            if (creature.IsHeroCreature)
            {
                creature.MovementCompleted += hero_MovementCompleted;
            }
            else
            {
                creature.MovementCompleted += enemy_MovementCompleted;
            }

            // per consentire la visualizzazione dell'oggetto appena creato
            Squares[row][col].Character.Visual.transform.parent = this.transform;
        }

        /// <summary>
        /// Restituisce la prima casella giusta a poter spawnare udca creatura.
        /// </summary>
        protected int[] GetSpawnCreatureLocation(LevelCharacter evokerChar)
        {
            List<int[]> destCoords = new List<int[]>();

            // Free squares next to the evoker, diagonals included, are tried first. Only if none
            // is free are all squares the evoker can see tried. One is then picked at random from
            // XQGameContext.Rnd.
            List<int[]> visitedSquares = GetAdiacentSquares(evokerChar.Row, evokerChar.Col, true);
            foreach (int[] visitedSquare in visitedSquares)
            {
                if (IsSquareEmptyForSpawn(visitedSquare[0], visitedSquare[1]))
                {
                    destCoords.Add(visitedSquare);
                }
            }

            // se non c'è nessuna casella libera vicina allora cerca in lungo e largo
            if (destCoords.Count == 0)
            {
                visitedSquares = GetCharVisibleSquares(evokerChar);
                foreach (int[] visitedSquare in visitedSquares)
                {
                    if (IsSquareEmptyForSpawn(visitedSquare[0], visitedSquare[1]))
                    {
                        destCoords.Add(visitedSquare);
                    }
                }
            }

            // lascia decidere a caso
            if (destCoords.Count > 0)
            {
                int rnd = XQGameContext.Rnd.Next(destCoords.Count);
                return destCoords[rnd];
            }

            return null;
        }

        /// <summary>
        /// Recupera la casella in un punto determinato.
        /// </summary>
        public LevelSquare GetSquareAtLocation(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return Squares[row][col];
            }

            return null;
        }

        /// <summary>
        /// Recupera l'item in un punto determinato oppure null.
        /// </summary>
        public LevelItem GetItemAtSquare(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return Squares[row][col].Item;
            }

            return null;
        }

        /// <summary>
        /// Recupera il character in un punto determinato oppure null.
        /// </summary>
        public LevelCharacter GetCharAtSquare(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return Squares[row][col].Character;
            }

            return null;
        }

        /// <summary>
        /// Verifica se il player è vicino ad almeno una creatura da lui evocata.
        /// </summary>
        public bool IsNearEvokedCreature(LevelCharacter character)
        {
            int cRow = character.Row;
            int cCol = character.Col;

            // Each check needs a crossable separator and a creature of this character two indices
            // away. Diagonals are not checked.
            return (IsNearEvokedCreature(character, cRow + 1, cCol, cRow + 2, cCol) ||
                    IsNearEvokedCreature(character, cRow - 1, cCol, cRow - 2, cCol) ||
                    IsNearEvokedCreature(character, cRow, cCol + 1, cRow, cCol + 2) ||
                    IsNearEvokedCreature(character, cRow, cCol - 1, cRow, cCol - 2));
        }

        /// <summary>
        /// Restituisce true o false se, per determinate coordinate il player è vicino a una creatura evocata.
        /// </summary>
        public bool IsNearEvokedCreature(LevelCharacter character, int sepRow, int sepCol, int checkRow, int checkCol)
        {
            if (checkRow >= 0 && checkRow < Squares.Length && sepRow >= 0 && sepRow < Squares.Length &&
                checkCol >= 0 && checkCol < Squares[checkRow].Length && sepCol >= 0 && sepCol < Squares[sepRow].Length &&
                LevelHelper.IsEmptySeparatorItem(Squares[sepRow][sepCol].Item) &&
                Squares[checkRow][checkCol].Character != null && Squares[checkRow][checkCol].Character.IsHeroCreature && Squares[checkRow][checkCol].Character.EvokerCharId == character.CharId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restituisce tutti i personaggi adiacenti.
        /// </summary>
        public List<LevelCharacter> GetAdiacentChars(LevelCharacter character, bool getMonsters)
        {
            List<LevelCharacter> adiacents = new List<LevelCharacter>();

            List<int[]> adiacentSquares = GetAdiacentSquares(character.Row, character.Col, true);
            foreach (int[] square in adiacentSquares)
            {
                int row = square[0];
                int col = square[1];
                if ((getMonsters && IsMonster(row, col)) || (!getMonsters && IsHeroOrHeroCreature(row, col)))
                {
                    if (Squares[row][col].Character != character)
                    {
                        adiacents.Add(Squares[row][col].Character);
                    }
                }
            }

            return adiacents;
        }

        /// <summary>
        /// Restituisce true se i dati del character nella casella indicata non corrispondono.
        /// </summary>
        protected bool IsClonedChar(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return (Squares[row][col].Character != null) && (Squares[row][col].Character.Row != row || Squares[row][col].Character.Col != col);
            }

            return false;
        }

        /// <summary>
        /// Restituisce true se c'è un character monster alle coordinate voluta.
        /// </summary>
        protected bool IsMonster(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return (Squares[row][col].Character != null) && Squares[row][col].Character.IsMonster;
            }

            return false;
        }

        /// <summary>
        /// Restituisce true se c'è un character hero alle coordinate voluta.
        /// </summary>
        protected bool IsHeroOrHeroCreature(int row, int col)
        {
            if (row >= 0 && row < Squares.Length && col >= 0 && col < Squares[row].Length)
            {
                return (Squares[row][col].Character != null) && !Squares[row][col].Character.IsMonster;
            }

            return false;
        }

        /// <summary>
        /// Restituisce true se il character sta in una stanza.
        /// </summary>
        public bool IsCharacterInRoom(LevelCharacter character)
        {
            return (Squares[character.Row][character.Col].Tile != null && Squares[character.Row][character.Col].Tile.TileType == XQConsts.LevelTileTypes.room);
        }

        /// <summary>
        /// Disarma tutte le trappes nel quadrante evidenziato.
        /// </summary>
        public void DisarmTrapsInArea(LevelCharacter caster, List<SpellTargetSquare> allSpellTargets, string casterAnimation, List<string> effects)
        {
            int gold = 0;

            foreach (SpellTargetSquare target in allSpellTargets)
            {
                LevelItem item = GetItemAtSquare(target.Row, target.Col);
                if (item != null && LevelHelper.IsItemTrap(item))
                {
                    if (effects != null)
                    {
                        foreach (string effect in effects)
                        {
                            Squares[target.Row][target.Col].CreateParticle(caster, effect, casterAnimation);
                        }
                    }

                    RemoveItem(item);
                    gold += LevelHelper.GetGoldPerDisarmTrap(caster, true);

                    AchievementContext.TrapDisarmed();
                }
            }

            float animationTime = LevelHelper.GetCharacterAnimationLength(caster, casterAnimation);
            caster.IncreasePlayerGold(caster, gold, animationTime);
        }

        /// <summary>
        /// Disarma tutte le trappole nel quadrante evidenziato, vecchio metodo.
        /// </summary>
        public void DisarmTrapsByDistance(LevelCharacter caster, int distance)
        {
            int gold = 0;

            // The scan covers a square of ±distance tiles. Positions out of range return null and
            // are skipped.
            for (int r = (caster.Row - (distance * 2)); r <= (caster.Row + (distance * 2)); r += 2)
            {
                for (int c = (caster.Col - (distance * 2)); c <= (caster.Col + (distance * 2)); c += 2)
                {
                    LevelItem item = GetItemAtSquare(r, c);
                    if (item != null && LevelHelper.IsItemTrap(item))
                    {
                        RemoveItem(item);
                        gold += LevelHelper.GetGoldPerDisarmTrap(caster, true);

                        AchievementContext.TrapDisarmed();
                    }
                }
            }

            caster.IncreasePlayerGold(caster, gold, 0f);
        }

        /// <summary>
        /// Recupera una lista di character trovati ad una destanza definita che siano a prescindere visibili.
        /// </summary>
        public List<LevelCharacter> GetCharsAtDistance(LevelCharacter caster, int distance, bool allies)
        {
            List<LevelCharacter> chars = new List<LevelCharacter>();

            // The characters found need not be visible. Contains prevents duplicates, for example
            // a multi-cell character met on more than one square.
            for (int r = (caster.Row - (distance * 2)); r <= (caster.Row + (distance * 2)); r += 2)
            {
                for (int c = (caster.Col - (distance * 2)); c <= (caster.Col + (distance * 2)); c += 2)
                {
                    LevelCharacter character = GetCharAtSquare(r, c);
                    if (character != null && character != caster &&
                        ((allies && character.IsMonster == caster.IsMonster) ||
                         (!allies && character.IsMonster != caster.IsMonster)))
                    {
                        if (!chars.Contains(character))
                        {
                            chars.Add(character);
                        }
                    }
                }
            }

            return chars;
        }

        /// <summary>
        /// Recupera una lista di coordinate di caselle visibili e a una certa distanza da un player.
        /// </summary>
        public List<int[]> GetVisibleSquaresAtDistance(LevelCharacter caster, int distance, bool includeSelf)
        {
            List<int[]> squares = new List<int[]>();

            // Only squares inside the grid and visible to heroes are returned. The caster's own
            // square is included only when includeSelf is set.
            for (int r = (caster.Row - (distance * 2)); r <= (caster.Row + (distance * 2)); r += 2)
            {
                for (int c = (caster.Col - (distance * 2)); c <= (caster.Col + (distance * 2)); c += 2)
                {
                    if (includeSelf || r != caster.Row || c != caster.Col)
                    {
                        LevelSquare square = GetSquareAtLocation(r, c);
                        if (square != null && square.IsVisibleToHeroes)
                        {
                            squares.Add(new int[] { r, c });
                        }
                    }
                }
            }

            return squares;
        }

        #endregion




        #region Gestione Eventi

        /// <summary>
        /// Gestisce lo spostamento di un personaggio da un tile ad un altro.
        /// </summary>
        private bool character_LocationChanged(LevelCharacter character, int prevRow, int prevCol)
        {
            // rimuove il personaggio dalla posizione precedente
            if (Squares[prevRow][prevCol].Character == character)
            {
                Squares[prevRow][prevCol].Character = null;
            }

            // se incontra un mostro deve sfruttare eventualmente le sue caratteristiche come passa-sopra-ai-nemici
            if (character.IsHero && character.CanPassOverEnemies() && Squares[character.Row][character.Col].Character != null && Squares[character.Row][character.Col].Character.IsMonster && !Squares[character.Row][character.Col].Character.HasBeenPassedOver)
            {
                int passDamage = character.GetPassOverEnemiesDamage();
                RemoveCharacterLife(Squares[character.Row][character.Col].Character, character, passDamage, null);

                if (Squares[character.Row][character.Col].Character != null)
                {
                    Squares[character.Row][character.Col].Character.HasBeenPassedOver = true;
                }
            }

            // posiziona il personaggio nella nuova posizione
            if (Squares[character.Row][character.Col].Character == null || !character.IsMoving())
            {
                Squares[character.Row][character.Col].Character = character;
            }

            // verifica tutto relativo al controllo visibilità
            if (!character.IsMonster)
            {
                // verifica che i tile giocatore siano gli unici determinanti la visibilità, in tutti gli spostamenti
                CheckHeroesVisibility(character);
            }
            // i nemici sono visibili se si muovono in un'area visibile
            else if (character is Enemy)
            {
                ((Enemy)character).IsVisibleToHeroes = Squares[character.Row][character.Col].IsVisibleToHeroes;
            }

            // verifica l'uscita del dungeon (solo x eroi), trappole o oggetti da raccogliere
            if (!character.IsMonster)
            {
                LevelSquare newSquare = Squares[character.Row][character.Col];
                if (newSquare.Item != null)
                {
                    // verifica se il personaggio è nell'uscita
                    if (character.IsHero && newSquare.Item.ItemType == XQConsts.LevelItemTypes.exit)
                    {
                        // Leaving through the exit ends this hero's movement (return false) and
                        // may end the level.
                        character.ExitDungeon();
                        ParticlesPrefabs.Instance.CreateParticles("ExitLevel", newSquare.Item.GetVisual());
                        CheckLevel(character);

                        return false;
                    }
                    // verifica se il personaggio trova un oggetto da raccogliere (eroi / alleati mostri)
                    else if (newSquare.Item.ItemType == XQConsts.LevelItemTypes.dropped_item)
                    {
                        if (newSquare.Item.DroppedCards != null && newSquare.Item.DroppedCards.Count > 0)
                        {
                            bool itemPopupped = false;
                            // Runs backwards because of RemoveAt. Inventory cards the hero has no
                            // room for stay on the ground. Only the first card picked up opens the
                            // dialog.
                            for (int i = newSquare.Item.DroppedCards.Count - 1; i >= 0; i--)
                            {
                                bool isCardRemoved = false;
                                GameCard card = newSquare.Item.DroppedCards[i];

                                // usa le singole carte item
                                if (card is GameCardItem)
                                {
                                    GameCardItem item = (GameCardItem)card;

                                    if (LevelHelper.IsItemAddedToInventory(item.ItemType))
                                    {
                                        if (character.HasSpaceForMoreItems())
                                        {
                                            character.Items.Add(item);
                                            isCardRemoved = true;

                                            if (!itemPopupped)
                                            {
                                                GameScene.Instance.OpenItemDialog(item);
                                                itemPopupped = true;
                                            }
                                        }
                                    }
                                    // verifica se è trovato denaro
                                    else if (item.ItemType == XQConsts.ItemCardTypes.GoldChest || item.ItemType == XQConsts.ItemCardTypes.GoldPurse)
                                    {
                                        // incremento gold attore e dati globai
                                        character.IncreasePlayerGold(character, item.IncreaseGold, 0);
                                        AchievementContext.GoldFound(item.IncreaseGold);

                                        isCardRemoved = true;
                                    }
                                    else
                                    {
                                        isCardRemoved = true;
                                    }
                                }
                                // carte equip raccolte
                                else if (card is GameCardEquipment)
                                {
                                    // Equipment goes to the dungeon status, not to the character,
                                    // so it is never limited by inventory space.
                                    XQContext.Slot.QuestStatus.PlayingDungeonStatus.Equipments.Add((GameCardEquipment)card);
                                    isCardRemoved = true;

                                    if (!itemPopupped)
                                    {
                                        GameScene.Instance.OpenItemDialog(card);
                                        itemPopupped = true;
                                    }
                                }

                                // la rimuove nel caso finale
                                if (isCardRemoved)
                                {
                                    newSquare.Item.DroppedCards.RemoveAt(i);
                                }
                            }

                            if (itemPopupped)
                            {
                                GameScene.Instance.PlaySfx("sfx-game-item-found");
                            }
                        }

                        // rimuove l'item selezionato solo se non ci sono carte
                        if (newSquare.Item.DroppedCards == null || newSquare.Item.DroppedCards.Count == 0)
                        {
                            RemoveItem(newSquare.Item);
                        }
                    }
                    // se ci passa sopra e non è visibile una trappola la fa scattare
                    else if (!newSquare.Item.IsVisibleToHeroes && LevelHelper.IsItemActiveTrap(newSquare.Item, character))
                    {
                        // alcuni personaggi possono attraversarle tranquillamente
                        if (character.CanPassOverTraps())
                        {
                            GameScene.Instance.AutoDisarmTrap(character, newSquare.Item);
                        }
                        else
                        {
                            GameScene.Instance.TriggerTrap(character, newSquare.Item);

                            // in questo caso si ferma qui
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gestisce l'evento di completamento movimento di un character.
        /// </summary>
        private void hero_MovementCompleted(LevelCharacter character)
        {
            try
            {
                // nel caso si tratti del personaggio selezionato di un player attivo
                if (character.IsSelected && character.IsPlaying)
                {
                    HighlightPlayerActions(character);
                    GameScene.Instance.UpdateEnabledActions();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error on movement completed:" + e);
            }
        }

        /// <summary>
        /// Gestisce l'evento di completamento movimento di un character.
        /// </summary>
        private void enemy_MovementCompleted(LevelCharacter character)
        {
            try
            {
                ContinueCpuTurnAction();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error on movement completed:" + e);
            }
        }

        /// <summary>
        /// Verifica se almeno un character è ancora in movimento.
        /// </summary>
        public bool IsAnyCharacterMoving()
        {
            lock (Heroes)
            {
                foreach (LevelCharacter character in Heroes)
                {
                    if (character.Status == XQConsts.CharStatuses.Moving)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Verifica se uno dei personaggi in movimento sta in realtà "sopra" un altro, quindi la rappresentazione visuale è alterata.
        /// </summary>
        public bool IsAnyCharacterOverOthers()
        {
            lock (Heroes)
            {
                foreach (LevelCharacter hero in Heroes)
                {
                    if (hero.Status == XQConsts.CharStatuses.Moving && Squares[hero.Row][hero.Col].Character != hero)
                    {
                        return true;
                    }
                }
            }

            lock (PlayingEnemies)
            {
                foreach (Enemy enemy in PlayingEnemies)
                {
                    if (enemy.Status == XQConsts.CharStatuses.Moving && Squares[enemy.Row][enemy.Col].Character != enemy)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recupera l'array di tutti gli eroi locali e multiplayer.
        /// </summary>
        public List<LevelCharacter> GetHeroesArrayCopy()
        {
            List<LevelCharacter> heroes = new List<LevelCharacter>();
            heroes.AddRange(Heroes);

            return heroes;
        }

        /// <summary>
        /// Recupera l'array di tutti i nemici giocanti.
        /// </summary>
        public List<Enemy> GetPlayingEnemiesArrayCopy()
        {
            List<Enemy> enemies = new List<Enemy>();
            enemies.AddRange(PlayingEnemies);

            return enemies;
        }

        /// <summary>
        /// Recupera l'array di tutti gli eroi locali e multiplayer giocanti.
        /// </summary>
        public List<LevelCharacter> GetPlayingHeroes()
        {
            List<LevelCharacter> heroes = new List<LevelCharacter>();
            lock (Heroes)
            {
                foreach (LevelCharacter hero in Heroes)
                {
                    if (hero.IsPlaying)
                    {
                        heroes.Add(hero);
                    }
                }
            }

            return heroes;
        }

        /// <summary>
        /// Recupera il numero degli eroi locali e multiplayer giocanti.
        /// </summary>
        public int GetHeroesPlayingCount()
        {
            return GetPlayingHeroes().Count;
        }

        /// <summary>
        /// Restituisce il prossimo eroe nella lista indipendentemente dalle condizioni, avente playing a true.
        /// Se è all'ultimo elemento ne restituisce il primo.
        /// </summary>
        public LevelCharacter GetNextPlayingHero(LevelCharacter currentChar)
        {
            List<LevelCharacter> heroes = GetPlayingHeroes();

            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i] == currentChar)
                {
                    if ((i + 1) < heroes.Count)
                        return heroes[i + 1];
                    else
                        return heroes[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Verifica se è possibile droppare una carta item nel tile corrente.
        /// Restituisce flag per indicarne il successo.
        /// </summary>
        public bool DropCardItem(int row, int col, GameCardItem card)
        {
            // An item can be dropped only on a square with no item or on an existing drop pile. It
            // returns false when the square already holds another item.
            try
            {
                if (Squares[row][col].Item == null)
                {
                    // crea item droppato in base a carta scelta
                    MapItem mapItem = new MapItem();
                    mapItem.Item = new EditorItem();
                    mapItem.Item.HRows = 1;
                    mapItem.Item.WCols = 1;
                    mapItem.Item.ItemType = EditorItem.EditorItemTypes.Item;
                    mapItem.Item.Name = LevelHelper.GetDropItemName(card.ItemType);

                    LevelItem item = new LevelItem(mapItem, row, col);

                    // personalizza le proprietà dell'item droppato dall'alto
                    item.AddDroppedCard(card);
                    item.IsVisibleToHeroes = true;
                    item.CreateDropEffect();

                    // lo posiziona sul tile
                    Squares[row][col].Item = item;
                    Squares[row][col].Item.Visual.transform.parent = this.transform;

                    return true;
                }
                else if (Squares[row][col].Item.ItemType == XQConsts.LevelItemTypes.dropped_item)
                {
                    // lo posiziona sull'item sul tile esistente
                    Squares[row][col].Item.AddDroppedCard(card);
                    return true;
                }
                else
                {
                    // non è in grado di droppare perchè non è una zona standard
                    return false;
                }
            }
            catch (System.Exception e)
            {
                GameScene.Instance.HandleException(e);
            }

            return false;
        }

        /// <summary>
        /// Droppa un item a caso sulla casella.
        /// </summary>
        public void DropRewardItem(int row, int col, ItemSearchHandlerResult result)
        {
            try
            {
                // An empty chest result places nothing. item stays null and the square is left
                // unchanged.
                if (Squares[row][col].Item == null)
                {
                    // crea item droppato
                    MapItem mapItem = new MapItem();
                    mapItem.Item = new EditorItem();
                    mapItem.Item.HRows = 1;
                    mapItem.Item.WCols = 1;
                    mapItem.Item.ItemType = EditorItem.EditorItemTypes.Item;

                    // lo personalizza in base alla carta che vi è attaccato
                    LevelItem item = null;
                    if (result.IsEquipmentFound)
                    {
                        mapItem.Item.Name = "drop_equip";

                        item = new LevelItem(mapItem, row, col);
                        item.AddDroppedCard(new GameCardEquipment(result.FoundEquipmentType, result.IsEquipmentBaseVersion));
                    }
                    // nel particolare caso di item trovati dentro chest imposta come rappresentazione quella della carta trovata
                    else if (result.FoundCardType != XQConsts.ItemCardTypes.EmptyChest)
                    {
                        mapItem.Item.Name = LevelHelper.GetDropItemName(result.FoundCardType);

                        item = new LevelItem(mapItem, row, col);
                        item.AddDroppedCard(new GameCardItem(result.FoundCardType, result.FoundGoldAmount));
                    }

                    if (item != null)
                    {
                        // personalizza le proprietà dell'item droppato dall'alto
                        item.IsVisibleToHeroes = true;
                        item.CreateDropEffect();

                        // lo posiziona sul tile
                        Squares[row][col].Item = item;
                        Squares[row][col].Item.Visual.transform.parent = this.transform;
                    }
                }
                // lo posiziona sull'item sul tile esistente
                else if (Squares[row][col].Item.ItemType == XQConsts.LevelItemTypes.dropped_item)
                {
                    if (result.IsEquipmentFound)
                    {
                        Squares[row][col].Item.AddDroppedCard(new GameCardEquipment(result.FoundEquipmentType, result.IsEquipmentBaseVersion));
                        Squares[row][col].Item.CreateDropEffect();
                    }
                    else if (result.FoundCardType != XQConsts.ItemCardTypes.EmptyChest)
                    {
                        Squares[row][col].Item.AddDroppedCard(new GameCardItem(result.FoundCardType, result.FoundGoldAmount));
                        Squares[row][col].Item.CreateDropEffect();
                    }
                }
            }
            catch (System.Exception e)
            {
                GameScene.Instance.HandleException(e);
            }
        }

        /// <summary>
        /// Recupera le SpellTargetSquare partendo dal character e dallo spell selezionati.
        /// Simile a quello del highlightSpells che evidenzia i target, ma questo li recupera in mdoo statico.
        /// </summary>
        public List<SpellTargetSquare> GetSpellTargetSquares(LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
        {
            List<SpellTargetSquare> squares = new List<SpellTargetSquare>();

            if (spell.Target == GameCardSpell.SpellTargets.Self)
            {
                squares.Add(new SpellTargetSquare(caster));
            }
            else if (spell.Area == GameCardSpell.SpellAreas.Range)
            {
                List<int[]> highlightSquares = GetVisibleSquaresAtDistance(caster, spell.AreaSize, true);
                foreach (int[] square in highlightSquares)
                {
                    LevelSquare levelSquare = Squares[square[0]][square[1]];
                    bool isTarget = false;

                    // Trap spells never mark characters as targets. Every square in range is still
                    // returned for area effects.
                    if (spell.Target != GameCardSpell.SpellTargets.Traps)
                    {
                        // le creature evocate devono per forza appartenere al mago appena sono evocate
                        if (spell.Target == GameCardSpell.SpellTargets.Evoked)
                        {
                            if (levelSquare.Character != null && levelSquare.Character.IsPlaying && levelSquare.Character.EvokerCharId == caster.CharId)
                            {
                                isTarget = true;
                            }
                        }
                        else if (LevelHelper.IsSpellTarget(spell, caster, levelSquare.Character))
                        {
                            isTarget = true;
                        }
                    }

                    squares.Add(new SpellTargetSquare(levelSquare, isTarget));
                }
            }
            else if (spell.Area == GameCardSpell.SpellAreas.Melee)
            {
                if (target != null)
                {
                    squares.Add(new SpellTargetSquare(target));
                }
            }
            // gestione bersaglio singolo
            else if (spell.Area == GameCardSpell.SpellAreas.Single)
            {
                if (target != null)
                {
                    squares.Add(new SpellTargetSquare(target));
                }
            }

            return squares;
        }

        /// <summary>
        /// Rimuove tutti i character morti perchè mentre si selezionano gli item può capitare che ancora sopravvivano ai 2 secondi richiesti.
        /// </summary>
        public void RemoveDeadCharacters()
        {
            try
            {
                foreach (LevelCharacter hero in Heroes)
                {
                    // Visuals of dead characters are destroyed here, but their entries stay in
                    // Heroes and Enemies.
                    if (!hero.IsPlaying && hero.Visual != null)
                    {
                        Destroy(hero.Visual.gameObject);
                    }
                }

                foreach (Enemy enemy in Enemies)
                {
                    if (!enemy.IsPlaying && enemy.Visual != null)
                    {
                        Destroy(enemy.Visual.gameObject);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error: " + e);
            }
        }

        /// <summary>
        /// Recupera il layermask per i raycast di ricerca con conseguente aiuto alle AI avversarie.
        /// </summary>
        protected int GetRaycastLayerMask()
        {
            // 0 marks the mask as not built yet. The mask combines the RAYCAST, WALLS and ITEMS
            // layers for line-of-sight casts.
            if (raycastLayerMask == 0)
            {
                int raycastLayerMaskOp1 = 1 << LayerMask.NameToLayer("RAYCAST");
                int raycastLayerMaskOp2 = 1 << LayerMask.NameToLayer("WALLS");
                int raycastLayerMaskOp3 = 1 << LayerMask.NameToLayer("ITEMS");
                raycastLayerMask = raycastLayerMaskOp1 | raycastLayerMaskOp2 | raycastLayerMaskOp3;
            }

            return raycastLayerMask;
        }

        /// <summary>
        /// Restituisce il LevelCharacter configurato con l'id indicato.
        /// </summary>
        public LevelCharacter GetCharacterById(string charId)
        {
            if (!String.IsNullOrEmpty(charId))
            {
                // Heroes are searched before all enemies, so a hero creature is found in Heroes
                // first.
                LevelCharacter heroSel = Heroes.Where(x => x.CharId == charId).FirstOrDefault();
                if (heroSel == null)
                {
                    heroSel = Enemies.Where(x => x.CharId == charId).FirstOrDefault();
                }

                return heroSel;
            }

            return null;
        }

        /// <summary>
        /// Restituisce il LevelCharacter particolare.
        /// </summary>
        public LevelCharacter GetHeroById(string charId)
        {
            if (!String.IsNullOrEmpty(charId))
            {
                return Heroes.Where(x => x.CharId == charId).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Restituisce il LevelCharacter particolare.
        /// </summary>
        public LevelCharacter GetPlayingEnemyById(string charId)
        {
            if (!String.IsNullOrEmpty(charId))
            {
                return PlayingEnemies.Where(x => x.CharId == charId).FirstOrDefault();
            }

            return null;
        }

        #endregion
    }
}
