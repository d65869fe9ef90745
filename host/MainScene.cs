/*
 * Builds the object graph of the Main scene in code, and with demo set, a variant that swaps in an
 * older result panel and adds DemoParts. The small helpers at the top make reusable pieces:
 * three-key gradients, skin gradient pairs, animators with fixed-length clips, and bare
 * GameObjects carrying the given components. BuildMain then creates, in order, the camera, save
 * manager, tile and branch prefabs, board, root line and player, touch points, menu, world select,
 * cinematics, result panel, editor and ad screen. The order matters because later sections wire
 * listeners and fields to objects made earlier. The worldTitles array sets both the episode titles
 * and how many cinematics are built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Ten entries, one per world plus the ending; the cinematics loop builds one director per
        /// entry, and the background's ten animation names line up with them by index.
        /// </summary>
        static readonly string[] worldTitles =
        {
            "World 1/nFirst Roots", "World 2/nStony Ground", "World 3/nThe Pill Patch", "World 4/nTar Pits",
            "World 5/nThin Ice", "World 6/nSlit Walls", "World 7/nLaunch Fields", "World 8/nStarfall", "World 9/nBonus Roots",
            "The End/nThank you for growing"
        };

        /// <summary>
        /// Adds one 0.5-second clip with no events for each name, then returns the same animator so
        /// a call can chain, as in Clips(menu.AddComponent&lt;Animator&gt;(), "Show", "Hide").
        /// </summary>
        static Animator Clips(Animator a, params string[] names)
        {
            foreach (string n in names) a.AddClip(n, 0.5f);
            return a;
        }

        /// <summary>
        /// Colour keys sit at 0, 0.5 and 1, so b is the exact midpoint colour; both alpha keys are
        /// 1, so the gradient is fully opaque along its whole length.
        /// </summary>
        static Gradient Colours(Color a, Color b, Color c)
        {
            Gradient g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(a, 0), new GradientColorKey(b, 0.5f), new GradientColorKey(c, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
            return g;
        }

        /// <summary>
        /// The child gradient shifts the colours one step lighter and holds c for the second half;
        /// for the normal skin it runs from (0.6, 0.45, 0.25) to (0.8, 0.65, 0.4) and then stays
        /// there.
        /// </summary>
        static SkinsHolder.Gradients Skin(Color a, Color b, Color c)
        {
            return new SkinsHolder.Gradients { main = Colours(a, b, c), child = Colours(b, c, c), waitTime = 2f };
        }

        /// <summary>
        /// Components are added in the order given, so a component that looks up another with
        /// GetComponent in its own setup should be listed after it.
        /// </summary>
        static GameObject Prefab(string name, params System.Type[] components)
        {
            GameObject g = new GameObject(name);
            foreach (System.Type t in components) g.AddComponent(t);
            return g;
        }

        /// <summary>Scene 0, Main; with demo, scene 1, the testers' build made from it.</summary>
        static void BuildMain(bool demo)
        {
            // A single mixer with Music and Sound groups, shared by the save data's volume sliders
            // and by the menu's audio utility that mutes the background during cinematics.
            AudioMixer mixer = new AudioMixer("Music", "Sound");

            // Camera: it keeps the 5x8 board in view (x -1.4 to 5.4, y -1.5 to 10.5).
            GameObject cam = Make("Main Camera");
            cam.transform.localPosition = new Vector3(2, 4.5f, -10);
            cam.AddComponent<Camera>();
            screenSize size = cam.AddComponent<screenSize>();
            size.cameraHeight = 6f;
            // Set goes through reflection, so it reaches desiredBottom even if that field is not
            // public.
            Set(size, "desiredBottom", -1.5f);
            Animator camAnim = cam.AddComponent<Animator>();
            CameraMoving cameraMoving = cam.AddComponent<CameraMoving>();
            Make<EventSystem>("EventSystem");

            // Save manager
            GameObject manager = Make("SaveManager");
            SaveData saveData = manager.AddComponent<SaveData>();
            saveData.AM = mixer;
            // Maps a slider value to decibels: 0 gives -80, 0.5 gives -10 and 1 gives 0, so the
            // upper half of the slider covers only the last 10 dB.
            saveData.sliderToDB = new AnimationCurve(new Keyframe(0, -80), new Keyframe(0.5f, -10), new Keyframe(1, 0));
            SkinsHolder skins = manager.AddComponent<SkinsHolder>();
            skins.normal = Skin(new Color(0.45f, 0.3f, 0.15f), new Color(0.6f, 0.45f, 0.25f), new Color(0.8f, 0.65f, 0.4f));
            skins.lava = Skin(new Color(0.5f, 0.05f, 0), new Color(1, 0.35f, 0), new Color(1, 0.85f, 0.2f));
            skins.sapphire = Skin(new Color(0, 0.1f, 0.4f), new Color(0.1f, 0.4f, 0.9f), new Color(0.6f, 0.85f, 1));
            skins.lightning = Skin(new Color(0.3f, 0.3f, 0), new Color(1, 1, 0.2f), new Color(1, 1, 1));
            skins.emerald = Skin(new Color(0, 0.3f, 0.1f), new Color(0.1f, 0.8f, 0.3f), new Color(0.7f, 1, 0.7f));
            manager.AddComponent<UnityAds>();

            // Tile prefabs: every one has a MapObject.
            GameObject bits = Engine.MakePrefab(Prefab("Bits", typeof(SpriteRenderer), typeof(FertilizerBits)));
            GameObject fertilizer = Engine.MakePrefab(Prefab("Fertilizer", typeof(SpriteRenderer), typeof(Fertilizer)));
            Set(fertilizer.GetComponent<Fertilizer>(), "fertilizer", fertilizer.GetComponent<SpriteRenderer>());
            Set(fertilizer.GetComponent<Fertilizer>(), "gotFertilizer", fertilizer.GetComponent<AudioSource>());
            Set(fertilizer.GetComponent<Fertilizer>(), "bitsPrefab", bits);
            Set(fertilizer.GetComponent<Fertilizer>(), "pitches", new[] { 1f, 1.12f, 1.26f, 1.41f });
            GameObject rock = Engine.MakePrefab(Prefab("Rock", typeof(SpriteRenderer), typeof(AudioSource), typeof(Rock)));
            Rock rockScript = rock.GetComponent<Rock>();
            rockScript.mainRock = rock.GetComponent<SpriteRenderer>();
            rockScript.explodeSound = rock.GetComponent<AudioSource>();
            rockScript.rockExploder = Clips(Make<Animator>("Explosion", rock.transform), "rockExplosion");
            GameObject powerPill = Engine.MakePrefab(Prefab("PowerPill", typeof(SpriteRenderer), typeof(AudioSource), typeof(PowerPill)));
            GameObject rootOver = Engine.MakePrefab(Prefab("RootOver", typeof(SpriteRenderer), typeof(RootOver)));
            GameObject tar = Engine.MakePrefab(Prefab("Tar", typeof(SpriteRenderer), typeof(TarMO), typeof(TarFlipper)));
            tar.GetComponent<TarFlipper>().tar = tar.GetComponent<SpriteRenderer>();
            tar.GetComponent<TarFlipper>().inside = Make<SpriteRenderer>("Inside", tar.transform).transform;
            // The bubble's reset clip fires ResetAnimation at 0.5 s, its final moment, so the
            // event runs when the clip ends.
            Make<TarBubble>("Bubble", tar.transform).GetComponent<Animator>().AddClip("reset", 0.5f, new AnimationEvent(0.5f, "ResetAnimation"));
            GameObject horizontalSlit = Engine.MakePrefab(Slit("HorizontalSlit"));
            GameObject verticalSlit = Engine.MakePrefab(Slit("VerticalSlit"));
            // Only the vertical slit gets a SlitFlipper; the horizontal one keeps just what Slit
            // adds.
            verticalSlit.AddComponent<SlitFlipper>();
            GameObject ice = Engine.MakePrefab(Prefab("Ice", typeof(SpriteRenderer), typeof(SimpleMapObject), typeof(IceBlockRandomizer)));
            GameObject launchPad = Engine.MakePrefab(Prefab("LaunchPad", typeof(SpriteRenderer), typeof(SimpleMapObject)));
            GameObject star = Engine.MakePrefab(Prefab("Star", typeof(SpriteRenderer), typeof(SimpleMapObject)));

            // Branch prefab: a side root with its own drawer.
            GameObject branch = Prefab("Branch", typeof(LineRenderer), typeof(curveDrawing), typeof(Skins));
            // The branch starts with the normal skin's child gradient; its Skins component holds
            // the same skins holder as the root line.
            branch.GetComponent<LineRenderer>().colorGradient = skins.normal.child;
            curveDrawing branchDrawing = branch.GetComponent<curveDrawing>();
            branchDrawing.drawer = Make("Drawer", branch.transform);
            // linePrefab points at the branch object itself, before it is handed to
            // Engine.MakePrefab.
            branchDrawing.linePrefab = branch;
            branchDrawing.directionMagnitude = new Vector2(1f, 0.3f);
            branch.GetComponent<Skins>().skinsHolder = skins;
            Engine.MakePrefab(branch);

            // Board
            GameObject board = Make("Board");
            MapLoader map = board.AddComponent<MapLoader>();
            map.fertilizer = fertilizer; map.rock = rock; map.powerPill = powerPill; map.rootOver = rootOver; map.launchPad = launchPad;
            map.horizontalWallSlit = horizontalSlit; map.verticalWallSlit = verticalSlit; map.tar = tar; map.iceBlock = ice; map.star = star;
            BoxCollider boardCollider = board.AddComponent<BoxCollider>();
            // With centre (2, 3.5) and size (5, 8), the collider spans x -0.5 to 4.5 and y -0.5 to
            // 7.5, and is 0.2 deep in z.
            boardCollider.center = new Vector3(2, 3.5f, 0);
            boardCollider.size = new Vector3(5, 8, 0.2f);

            // Root line and player: the level ends when the player's local y reaches -6.
            GameObject rootLine = Make("RootLine", null, 0, 4.5f);
            // The root's LineRenderer starts disabled, so nothing is drawn until something enables
            // it.
            rootLine.AddComponent<LineRenderer>().enabled = false;
            rootLine.AddComponent<UndoLine>();
            curveDrawing drawing = rootLine.AddComponent<curveDrawing>();
            drawing.guidance = true;
            drawing.canSpawn = true;
            drawing.linePrefab = branch;
            Skins rootSkin = rootLine.AddComponent<Skins>();
            rootSkin.skinsHolder = skins;
            // The root's skin has parent set to true, while the branch's Skins keeps its default.
            Set(rootSkin, "parent", true);
            // The player sits at local (2, 5.5) under the root line at (0, 4.5), which puts it at
            // world (2, 10).
            GameObject playerObject = Make("Player", rootLine.transform, 2, 5.5f);
            SpriteRenderer playerSprite = playerObject.AddComponent<SpriteRenderer>();
            // Alpha 0 makes the player sprite invisible at start, and the growtoward component
            // below starts disabled, so the player does nothing until something enables it.
            playerSprite.color = new Color(1, 1, 1, 0);
            growtoward player = playerObject.AddComponent<growtoward>();
            player.enabled = false;
            player.bump = playerObject.AddComponent<AudioSource>();
            drawing.drawer = playerObject;
            map.player = player;
            PowerEffects.PowerPillAnimation glow = Make<PowerEffects.PowerPillAnimation>("Glow", playerObject.transform);
            glow.gameObject.AddComponent<NeverRotate>();
            Set(player, "powerPillAnimation", glow);
            player.powerPillEmitter = Make<ParticleSystem>("PillParticles", playerObject.transform);
            player.powerPillEmitter.playOnAwake = false;
            Set(player, "tarBallIndicator", Make<Animator>("TarBall", playerObject.transform));
            GameObject bars = Make("RootOverBars", playerObject.transform);
            // Three bar animators, in order Bar1 to Bar3, all under one RootOverBars holder that
            // follows the player.
            player.rootOverBars = new[] { Make<Animator>("Bar1", bars.transform), Make<Animator>("Bar2", bars.transform), Make<Animator>("Bar3", bars.transform) };
            cameraMoving.playerGrowToward = player;
            cameraMoving.playerSpriteRenderer = playerSprite;

            // Mr Hand, slowed by each touch.
            SlowDownMrHand mrHand = Make<SlowDownMrHand>("MrHand", null, 2, 9);

            // Touch points follow the root.
            GameObject touchPoints = Make("TouchPoints");
            Set(player, "touchPointHolder", touchPoints);
            // Up is the only direction passed with important set to false.
            TouchPointFor("Up", touchPoints.transform, Vector3.up, false, player.MoveUp, mrHand);
            TouchPointFor("Down", touchPoints.transform, Vector3.down, true, player.MoveDown, mrHand);
            TouchPointFor("Left", touchPoints.transform, Vector3.left, true, player.MoveLeft, mrHand);
            TouchPointFor("Right", touchPoints.transform, Vector3.right, true, player.MoveRight, mrHand);

            // UI
            GameObject canvas = Make("Canvas");
            // The undo button's Spinner child is created in the next step, which is why the Find
            // on "Spinner" after it succeeds.
            Button undo = Button("UndoButton", canvas.transform, "Undo");
            undo.onClick.AddListener(player.UndoButton);
            Set(player, "undoSpinner", Make<Animator>("Spinner", undo.transform));
            // At 180 degrees a second, the spinner makes one full turn every 2 seconds.
            undo.transform.Find("Spinner").gameObject.AddComponent<AlwaysRotate>().rotateSpeedInDegreesPerSecond = 180f;
            Set(player, "undoHintAnimator", Make<Animator>("UndoHint", canvas.transform));

            // Menu
            GameObject menu = Make("Menu", canvas.transform);
            Animator menuAnim = Clips(menu.AddComponent<Animator>(), "Show", "Hide");
            CanvasGroup menuGroup = menu.AddComponent<CanvasGroup>();
            AudioAnimationUtility audioUtility = menu.AddComponent<AudioAnimationUtility>();
            audioUtility.mixer = mixer;
            audioUtility.dbCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            Set(audioUtility, "cg", menuGroup);
            cameraMoving.menuAnim = menuAnim;
            Make<SlowSpin>("Sun", menu.transform).rpm = 0.05f;
            GameObject tree = Make("Tree", menu.transform);
            mainPlantImage.MainPlantAnimationSetter plant = tree.AddComponent<mainPlantImage.MainPlantAnimationSetter>();
            Clips(tree.GetComponent<Animator>(), "Skip", "Tutorial");
            // At 20 degrees a second, the leaf makes one full turn every 18 seconds.
            Make<AlwaysRotate>("Leaf", tree.transform).rotateSpeedInDegreesPerSecond = 20f;
            GameObject tutorial = Make("Tutorial", menu.transform);
            TutorialHandler tutorialHandler = tutorial.AddComponent<TutorialHandler>();
            tutorialHandler.cm = cameraMoving;
            Set(tutorialHandler, "treeAnim", tree.GetComponent<Animator>());
            // One 4-second clip: FadeOutUI at 0.5 s, MoveCamera at 1.5 s and FadeInUI at 3.5 s, so
            // the camera moves while the UI is faded out.
            tutorial.AddComponent<Animator>().AddClip("Tutorial", 4f, new AnimationEvent(0.5f, "FadeOutUI"), new AnimationEvent(1.5f, "MoveCamera"), new AnimationEvent(3.5f, "FadeInUI"));
            Label("Title", menu.transform, "Grow Down").gameObject.AddComponent<UIEffects.TextDrawer>();

            GameObject settings = Make("Settings", menu.transform);
            // The sliders start at 1, the mixer's starting 0 dB on the curve.
            saveData.sliderSound = Make<Slider>("SoundSlider", settings.transform);
            saveData.sliderSound.value = 1f;
            saveData.sliderSound.onValueChanged.AddListener(saveData.ChangeSound);
            saveData.sliderMusic = Make<Slider>("MusicSlider", settings.transform);
            saveData.sliderMusic.value = 1f;
            saveData.sliderMusic.onValueChanged.AddListener(saveData.ChangeMusic);
            GameObject delete = Make("Delete", settings.transform);
            delete.AddComponent<Image>();
            delete.AddComponent<DeleteProgressButton>().countDown = Label("Label", delete.transform, "Hold to delete progress");
            // Each settings button gets its behaviour component on its own GameObject, and its
            // click listener calls that component.
            Button site = Button("Site", settings.transform, "Our site");
            GoToSite goToSite = site.gameObject.AddComponent<GoToSite>();
            site.onClick.AddListener(() => goToSite.VisitSite("https://example.com/"));
            Button review = Button("Review", settings.transform, "Review");
            review.onClick.AddListener(review.gameObject.AddComponent<StoreReview>().ButtonAction);
            Button reload = Button("Reload", settings.transform, "Reload");
            reload.onClick.AddListener(reload.gameObject.AddComponent<ReloadGame>().Reload);
            Make<FastModeToggle>("FastMode", settings.transform);
            Make<ShowForPc>("ShowForPc", menu.transform);
            Button thanks = Button("ThankYou", menu.transform, "Thank you for playing!");
            thanks.onClick.AddListener(thanks.gameObject.AddComponent<thankyou>().Disable);

            // World select
            GameObject select = Make("WorldSelect", menu.transform);
            Animator selectAnim = Clips(select.AddComponent<Animator>(), "Show", "Hide");
            // Both change clips fire PrivateUpdateUI at 0.25 s, their midpoint, so the UI content
            // changes halfway through the transition.
            selectAnim.AddClip("ChangeOut", 0.5f, new AnimationEvent(0.25f, "PrivateUpdateUI"));
            selectAnim.AddClip("ChangeOutBack", 0.5f, new AnimationEvent(0.25f, "PrivateUpdateUI"));
            EpisodeTitle title = Make<Text>("EpisodeTitle", select.transform).gameObject.AddComponent<EpisodeTitle>();
            // Clone gives the title component its own array, so changes made through title.titles
            // leave worldTitles as it is for the cinematics loop.
            title.titles = (string[])worldTitles.Clone();
            BGAnimatorHandler background = Make<BGAnimatorHandler>("Background", select.transform);
            Set(background, "animationNames", new[] { "World1", "World2", "World3", "World4", "World5", "World6", "World7", "World8", "World9", "End" });
            GameObject levels = Make("Levels", select.transform);
            List<GameObject> levelButtons = new List<GameObject>();
            // Eight buttons are made; level is zero-based while the label is one-based, so the
            // button named Level3 has level 2 and shows "3".
            for (int i = 0; i < 8; i++)
            {
                Button b = Button("Level" + (i + 1), levels.transform);
                LevelButton lb = b.gameObject.AddComponent<LevelButton>();
                lb.level = i;
                lb.b = b;
                lb.cameraMoving = cameraMoving;
                lb.t = Label("Number", b.transform, (i + 1).ToString());
                lb.stars = new[] { Make<Image>("Star1", b.transform), Make<Image>("Star2", b.transform), Make<Image>("Star3", b.transform) };
                lb.plantImage = Make<Image>("Plant", b.transform).gameObject;
                levelButtons.Add(b.gameObject);
            }
            // LevelSelectionScreen is added only after the holder's eight buttons exist.
            levels.AddComponent<LevelSelectionScreen>();
            Button next = Button("NextWorld", select.transform, "Next");
            NextButton nextButton = next.gameObject.AddComponent<NextButton>();
            nextButton.nextButton = next;
            nextButton.starsNeeded = Label("StarsNeeded", next.transform, "Collect every level to go on");
            // The lock image and the stars-needed label are grouped so they can be shown or hidden
            // together.
            nextButton.needStarsMode = new[] { Make<Image>("Lock", next.transform).gameObject, nextButton.starsNeeded.gameObject };
            // Next and Back step the shown world by +1 and -1 through UIManager.
            next.onClick.AddListener(() => UIManager.MoveUIWorld(1));
            Button previous = Button("PreviousWorld", select.transform, "Back");
            previous.onClick.AddListener(() => UIManager.MoveUIWorld(-1));
            Button unlock = Button("UnlockWorld", select.transform, "Unlock the next world");
            unlock.onClick.AddListener(saveData.IncreaseWorld);
            GameObject comingSoon = Make("ComingSoon", select.transform);
            Label("Label", comingSoon.transform, "More worlds coming soon");

            GameObject cinematics = Make("Cinematics", select.transform);
            Text line = Label("Line", cinematics.transform, "");
            CinematicLoader loader = cinematics.AddComponent<CinematicLoader>();
            loader.directors = new List<PlayableDirector>();
            // The "/n" in each title is replaced with " - " for the cinematic text line; the
            // episode title receives the unchanged strings.
            for (int w = 0; w < worldTitles.Length; w++)
            {
                PlayableDirector d = Make<PlayableDirector>("Cinematic" + (w + 1), cinematics.transform);
                // Each timeline runs 6 seconds, and its text clip runs from 0.5 to 3.5 s, driving
                // the line's point field along a straight 0-to-1 curve.
                TimelineAsset timeline = new TimelineAsset { duration = 6 };
                timeline.clips.Add(new TimelineClip
                {
                    asset = new TextControlAsset { template = new TextControlBehavior { message = worldTitles[w].Replace("/n", " - ") } },
                    start = 0.5, duration = 3, binding = line, animatedField = "point", curve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1))
                });
                // Timeline order: mute background at 0, hide menu at 0.2, trigger buttons at 4,
                // show menu at 4.5, unmute at 5, all inside the 6-second length.
                Signal(timeline, 0, audioUtility.MuteBG);
                Signal(timeline, 0.2, audioUtility.HideMenu);
                Signal(timeline, 4, audioUtility.TriggerButtons);
                Signal(timeline, 4.5, audioUtility.ShowMenu);
                Signal(timeline, 5, audioUtility.UnMuteBG);
                d.playableAsset = timeline;
                loader.directors.Add(d);
            }

            GameObject bonus = Make("BonusWorlds", select.transform);
            // The bonus section starts inactive.
            bonus.SetActive(false);
            BonusWorldChecker checker = bonus.AddComponent<BonusWorldChecker>();
            // The count label starts with only the " / 192 stars" suffix as its text.
            checker.collectionCount = Label("Count", bonus.transform, " / 192 stars");
            Button bonusUnlock = Button("Unlock", bonus.transform, "Unlock the bonus worlds");
            bonusUnlock.onClick.AddListener(checker.Unlock);
            checker.UnlockButton = bonusUnlock.gameObject;
            checker.nextButton = next;
            checker.holder = levels;
            TimelineAsset bonusTimeline = new TimelineAsset { duration = 3 };
            // Both signals fire at 2.5 s of the 3-second timeline, ActivateHolder first, then UI
            // update, in the order added.
            Signal(bonusTimeline, 2.5, checker.ActivateHolder);
            Signal(bonusTimeline, 2.5, UIManager.UpdateUI);
            bonus.AddComponent<PlayableDirector>().playableAsset = bonusTimeline;

            UIManager ui = select.AddComponent<UIManager>();
            ui.LevelButtonsHolder = levels;
            ui.NextWorld = next;
            ui.PreviousWorld = previous;
            ui.ET = title;
            ui.UnlockWorld = unlock;
            ui.ComingSoon = comingSoon;
            ui.BonusWorlds = bonus;

            // Result panel, shown when the root leaves the board.
            GameObject result = demo ? OldResultPanel(canvas.transform, map, cameraMoving) : ResultPanel(canvas.transform, map, cameraMoving);
            map.checkIfEnabled = result;
            // The panel is activated before Setup runs, since listeners fire in the order added.
            player.showStars.AddListener(() => result.SetActive(true));
            // Only the full build's panel has a LevelEnd.FinishGameHandler, so this listener is
            // skipped in demo, where GetComponent would find none.
            if (!demo) player.showStars.AddListener(result.GetComponent<LevelEnd.FinishGameHandler>().Setup);

            // Level editor
            GameObject editor = Make("EditorPanel", canvas.transform);
            // The editor panel starts hidden; its Load button calls map.LoadCustomLevel, and the
            // map holds the panel's input field as levelInput.
            editor.SetActive(false);
            map.levelInput = Make<InputField>("LevelInput", editor.transform);
            Button load = Button("Load", editor.transform, "Load");
            load.onClick.AddListener(map.LoadCustomLevel);

            GameObject adScreen = AdScreen(canvas.transform);
            // The splash is made after every other canvas child, so it is the last sibling and
            // draws on top of them.
            Make<RawImage>("Splash", canvas.transform).gameObject.AddComponent<fadeAway>();

            // Save-data events are wired last, once the background, plant, cinematic loader and ad
            // screen all exist.
            saveData.ChangeWorldLoaded.AddListener(background.RefreshWorldLoaded);
            saveData.increaseWorldEvent.AddListener(plant.RefreshWorld);
            saveData.increaseWorldEvent.AddListener(loader.PrepDirector);
            saveData.showAd.AddListener(() => adScreen.SetActive(true));

            // The third level button, index 2 and named Level3, is passed as DemoParts' level2.
            if (demo) DemoParts(canvas.transform, select.transform, levelButtons[2], player);
        }

        /// <summary>
        /// Creates one signal at the given time, with the call as its only listener, and adds it to
        /// the timeline's list.
        /// </summary>
        static void Signal(TimelineAsset timeline, double time, UnityEngine.Events.UnityAction call)
        {
            TimelineSignal s = new TimelineSignal { time = time };
            s.onSignal.AddListener(call);
            timeline.signals.Add(s);
        }

        static void Signal(TimelineAsset timeline, double time, System.Action<float> call)
        {
            // Adapts methods that take a float, such as the audio utility's, by calling them with
            // 1.
            Signal(timeline, time, () => call(1f));
        }

        static GameObject Slit(string name)
        {
            GameObject slit = Prefab(name, typeof(SpriteRenderer), typeof(AudioSource), typeof(WallBreaker));
            WallBreaker breaker = slit.GetComponent<WallBreaker>();
            // The sparks emitter is nested under the main particle system, not directly under the
            // slit.
            breaker.mainParticle = Make<ParticleSystem>("Particles", slit.transform);
            breaker.childParticles = Make<ParticleSystem>("Sparks", breaker.mainParticle.transform);
            return slit;
        }

        static void TouchPointFor(string name, Transform holder, Vector3 direction, bool important, UnityEngine.Events.UnityAction move, SlowDownMrHand mrHand)
        {
            // Positions each point one unit from the holder in its direction; for example, Left
            // lands at (-1, 0).
            GameObject g = Make(name, holder, direction.x, direction.y);
            TouchPoint t = g.AddComponent<TouchPoint>();
            t.direction = direction;
            t.Important = important;
            // The point starts with its 2D collider disabled.
            g.GetComponent<BoxCollider2D>().enabled = false;
            Clips(g.AddComponent<Animator>(), "Hide");
            // Each click moves the player first and then calls mrHand's SlowDown, in the order the
            // listeners are added.
            t.onClick.AddListener(move);
            t.onClick.AddListener(mrHand.SlowDown);
        }

        static GameObject ResultPanel(Transform canvas, MapLoader map, CameraMoving cameraMoving)
        {
            GameObject panel = Make("ResultPanel", canvas);
            panel.SetActive(false);
            LevelEnd.FinishGameHandler finish = panel.AddComponent<LevelEnd.FinishGameHandler>();
            Animator anim = panel.AddComponent<Animator>();
            // The Appear clip runs 2.2 s: ShowStar for stars 0, 1 and 2 at 0.5, 1 and 1.5 s, then
            // Show_AD at 2 s.
            anim.entryState = "Appear";
            anim.AddClip("Appear", 2.2f, new AnimationEvent(0.5f, "ShowStar", 0), new AnimationEvent(1f, "ShowStar", 1),
                new AnimationEvent(1.5f, "ShowStar", 2), new AnimationEvent(2f, "Show_AD"));
            // TurnOff fires at 0.5 s, the clip's end, so the panel turns off only after the close
            // animation finishes.
            anim.AddClip("Close", 0.5f, new AnimationEvent(0.5f, "TurnOff"));
            Set(finish, "title", Label("Title", panel.transform, ""));
            Set(finish, "instructions", Label("Instructions", panel.transform, ""));
            LevelEnd.StarAnimationHelper[] stars = new LevelEnd.StarAnimationHelper[3];
            for (int i = 0; i < 3; i++)
            {
                stars[i] = Make<LevelEnd.StarAnimationHelper>("Star" + (i + 1), panel.transform);
                Animator starAnim = stars[i].GetComponent<Animator>();
                // The particle and sound events both fire at 0.2 s into each star's Show clip.
                starAnim.AddClip("Show", 0.5f, new AnimationEvent(0.2f, "PlayThatPS"), new AnimationEvent(0.2f, "MakeSound"));
                Clips(starAnim, "Hide", "Skip");
                Set(stars[i], "animator", starAnim);
                stars[i].ps = Make<ParticleSystem>("Sparkle", stars[i].transform);
                stars[i].ps.playOnAwake = false;
                stars[i].soundEffect = stars[i].gameObject.AddComponent<AudioSource>();
            }
            Set(finish, "threeStars", stars);
            Button next = Button("Next", panel.transform, "Next Level");
            LevelEnd.NextAction action = next.gameObject.AddComponent<LevelEnd.NextAction>();
            // The label is found by the name "Label", which the Button helper gives to every label
            // it creates.
            Set(action, "text", next.transform.Find("Label").GetComponent<Text>());
            // Three separate events; each closes the panel before it moves on, to the next level,
            // to the main menu, or to a replay.
            UnityEngine.Events.UnityEvent nextLevel = new UnityEngine.Events.UnityEvent(), atLast = new UnityEngine.Events.UnityEvent(), retry = new UnityEngine.Events.UnityEvent();
            nextLevel.AddListener(finish.Close);
            nextLevel.AddListener(map.NextLevel);
            atLast.AddListener(finish.Close);
            atLast.AddListener(cameraMoving.MoveCameraToMainMenu);
            retry.AddListener(finish.Close);
            retry.AddListener(map.ReplayLevel);
            Set(action, "nextLevel", nextLevel);
            Set(action, "atLastLevel", atLast);
            Set(action, "retry", retry);
            next.onClick.AddListener(action.RunAction);
            Button undo = Button("Undo", panel.transform, "Undo");
            // Undo closes the panel and then takes back one move on the map.
            undo.onClick.AddListener(finish.Close);
            undo.onClick.AddListener(map.OneUndo);
            return panel;
        }

        static GameObject AdScreen(Transform canvas)
        {
            GameObject screen = Make("AdScreen", canvas);
            // The ad screen starts hidden and is shown by the save data's showAd event.
            screen.SetActive(false);
            ADManager ads = screen.AddComponent<ADManager>();
            Button skip = Button("Skip", screen.transform, "Skip this ad");
            ads.skipButton = skip.gameObject;
            ads.skipAmount = Label("SkipAmount", skip.transform, "");
            Button play = Button("PlayAd", screen.transform, "Watch an ad");
            ads.playRegularAd = play.gameObject;
            Button longer = Button("LongerAd", screen.transform, "Watch a longer ad for a skip");
            ads.watchLongerAd = longer.gameObject;
            ads.noMoreSkipsAd = Label("NoMoreSkips", screen.transform, "You have all the skips you can hold").gameObject;
            // The lock-out label is turned on through the adLoadFailure listener below; the
            // restore button starts hidden.
            ads.adLockOut = Label("LockOut", screen.transform, "The ad could not play: ads are locked for now").gameObject;
            ads.restore = Button("Restore", screen.transform, "Restore purchases").gameObject;
            ads.restore.SetActive(false);
            // Skip calls SkipAd before hiding the screen. Get is used below because the completion
            // events may not be public. When a rewarded ad completes, the screen is switched off
            // and straight back on, which makes Unity run its components' OnDisable and OnEnable
            // again.
            skip.onClick.AddListener(ads.SkipAd);
            skip.onClick.AddListener(() => screen.SetActive(false));
            play.onClick.AddListener(() => ads.ShowAd(false));
            longer.onClick.AddListener(() => ads.ShowAd(true));
            ((UnityEngine.Events.UnityEvent)Get(ads, "normalAdComplete")).AddListener(() => screen.SetActive(false));
            ((UnityEngine.Events.UnityEvent)Get(ads, "rewardAdComplete")).AddListener(() => { screen.SetActive(false); screen.SetActive(true); });
            ((UnityEngine.Events.UnityEvent)Get(ads, "adLoadFailure")).AddListener(() => ads.adLockOut.SetActive(true));
            return screen;
        }

        static object Get(object target, string field)
        {
            // Unlike Set, this looks only at the runtime type and not at base classes; a missing
            // field makes GetField return null, and the GetValue call then throws a
            // NullReferenceException.
            return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
        }

        /// <summary>The old result panel, which the testers' build shows in place of LevelEnd's.</summary>
        static GameObject OldResultPanel(Transform canvas, MapLoader map, CameraMoving cameraMoving)
        {
            GameObject panel = Make("OldResultPanel", canvas);
            panel.SetActive(false);
            Animator anim = panel.AddComponent<Animator>();
            // Three 1-second clips without events, plus a Close clip whose ForceClose event fires
            // at its 0.5-second end.
            foreach (string clip in new[] { "RedoLevel", "AlreadyCompleted", "AppearFirstTimeCompleted" }) anim.AddClip(clip, 1f);
            anim.AddClip("Close", 0.5f, new AnimationEvent(0.5f, "ForceClose"));
            OLD.FinishGameHandler old = panel.AddComponent<OLD.FinishGameHandler>();
            old.finishAnimator = anim;
            Set(old, "Title", Label("Title", panel.transform, ""));
            Button next = Button("Next", panel.transform, "Next Level");
            Button cont = Button("Continue", panel.transform, "Continue");
            Button toMenu = Button("Menu", panel.transform, "Menu");
            old.nextLevel = next.gameObject;
            old.continueButton = cont.gameObject;
            // Next saves, loads the next level and closes; Continue saves, goes to the menu and
            // closes; Menu marks the level skipped, goes to the menu and closes.
            next.onClick.AddListener(map.SaveCurrentLevel);
            next.onClick.AddListener(map.NextLevel);
            next.onClick.AddListener(old.Close);
            cont.onClick.AddListener(map.SaveCurrentLevel);
            cont.onClick.AddListener(cameraMoving.MoveCameraToMainMenu);
            cont.onClick.AddListener(old.Close);
            toMenu.onClick.AddListener(old.SkippedLevel);
            toMenu.onClick.AddListener(cameraMoving.MoveCameraToMainMenu);
            toMenu.onClick.AddListener(old.Close);
            return panel;
        }

        /// <summary>Scene 1's additions: the tutorial hand, the demo lock-out and the testers' reset.</summary>
        static void DemoParts(Transform canvas, Transform select, GameObject level2, growtoward player)
        {
            GameObject hand = Make("TutorialHand", canvas);
            hand.AddComponent<TutorialHand>();
            Animator handAnim = hand.AddComponent<Animator>();
            // In the 12.5-second clip, MovePlayer runs with 1 to 4 at 3.5, 5, 7.5 and 9 s, then
            // UndoPlayer at 10.5 s and ActivatePlayer at 12 s.
            handAnim.AddClip("TutorialHand", 12.5f, new AnimationEvent(3.5f, "MovePlayer", 1), new AnimationEvent(5f, "MovePlayer", 2),
                new AnimationEvent(7.5f, "MovePlayer", 3), new AnimationEvent(9f, "MovePlayer", 4), new AnimationEvent(10.5f, "UndoPlayer"),
                new AnimationEvent(12f, "ActivatePlayer"));
            // The check keeps a new level start from restarting the hand animation while it is
            // already playing.
            player.startLevel.AddListener(() => { if (!handAnim.isPlayingClip) handAnim.SetTrigger("TutorialHand"); });
            demoLOCKOUT lockOut = Make<demoLOCKOUT>("DemoLockOut", select);
            lockOut.level2 = level2;
            lockOut.lockOutButton = Button("LockOut", select, "Full game only").gameObject;
            // The lock-out button starts hidden.
            lockOut.lockOutButton.SetActive(false);
            Make<DEBUG.ResetButton>("DebugReset");
        }
    }
}
