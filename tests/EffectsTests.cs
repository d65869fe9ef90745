/*
 * Checks scene 0's visual and sound effects: tile objects found by position, the root line and its
 * branch lines, skin gradients, the player's glow and hints, and the menu's animations and camera.
 * A few components are built directly on new game objects and tested alone. Board tests load a
 * level with Play, then press keys and wait in game seconds, so time-based effects can be sampled
 * partway through and at their end. Animator states, particle flags and AudioSource play counts
 * are read straight from the components. The two comparers at the end allow small drift when
 * comparing positions and colours.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 0's effects: tile objects, the root line and its branches, skins, the player's
    /// indicators, and the menu's effects.</summary>
    public class EffectsTests : Harness
    {
        /// <summary>
        /// World y counts up from the bottom row: y is 7 minus the row index given to Play. So
        /// Tile(2,6) is column 2 of the second string and Tile(2,1) is column 2 of the seventh.
        /// First throws if no MapObject stands at that spot.
        /// </summary>
        static GameObject Tile(int x, int y) { return Engine.Find("Board").GetComponentsInChildren<MapObject>().First(m => m.transform.position == new Vector3(x, y)).gameObject; }

        [Fact]
        public void TakenTilesPlayTheirEffectsAndGrowBackOnUndo()
        {
            Save(Watched);
            Start();
            // From the top at (2,7), one press down slides the root over the five fertilizer in
            // column 2 onto the pill at (2,1); the rock sits beside it at (3,1).
            Play(".....", "..F..", "..F..", "..F..", "..F..", "..F..", "..PR.", ".....");
            // This is the fifth and last fertilizer the slide crosses.
            GameObject fifth = Tile(2, 2);
            Run("key DownArrow", "wait 0.2");
            // 0.2 s in, the first fertilizer has hidden its sprite and spawned a Bits clone. The
            // clone then moves and shrinks below full scale.
            Assert.False(Tile(2, 6).GetComponent<SpriteRenderer>().enabled);
            Transform bits = Tile(2, 6).transform.Find("Bits(Clone)");
            Assert.NotNull(bits);
            Vector3 from = bits.position;
            Run("wait 0.2");
            Assert.NotEqual(from, bits.position);
            Assert.True(bits.localScale.x < 1f);
            // Once the slide is over, the Bits clone is destroyed.
            Run("wait 1.5");
            // The slide's fertilizer take the table's pitches by their place, the fifth the first pitch.
            Assert.Equal(1.12f, Tile(2, 6).GetComponent<AudioSource>().pitch);
            Assert.Equal(1.26f, Tile(2, 5).GetComponent<AudioSource>().pitch);
            Assert.Equal(1f, fifth.GetComponent<AudioSource>().pitch);
            Assert.Null(Tile(2, 6).transform.Find("Bits(Clone)"));
            // The power pill sounds; the rock breaks with its explosion and sound.
            Assert.Equal(1, Tile(2, 1).GetComponent<AudioSource>().timesPlayed);
            Move("RightArrow");
            Assert.Equal("rockExplosion", Tile(3, 1).transform.Find("Explosion").GetComponent<Animator>().currentState);
            Assert.Equal(1, Tile(3, 1).GetComponent<AudioSource>().timesPlayed);
            Assert.False(Tile(3, 1).GetComponent<SpriteRenderer>().enabled);
            // An undo shows the rock again, grown back over half a second.
            Run("key Z");
            while (!Tile(3, 1).GetComponent<SpriteRenderer>().enabled) Run("wait 0.05");
            // The polling stops the moment the sprite returns, so 0.2 s later falls inside the
            // half-second regrowth, with a scale strictly between 0 and 1.
            Run("wait 0.2");
            Assert.InRange(Tile(3, 1).transform.localScale.x, 0.01f, 0.99f);
            // A second later the regrowth is done and the scale is exactly 1.
            Run("wait 1");
            Assert.Equal(1f, Tile(3, 1).transform.localScale.x);
        }

        [Fact]
        public void SlitsStopTheirParticlesWhenBrokenAndTarIceAndSlitsAreTurned()
        {
            Save(Watched);
            Start();
            // The pill at (2,6) lies above the vertical slit H at (2,5). Row y 3 is all tar, row y
            // 2 is all ice, and a horizontal slit sits at (2,0).
            Play(".....", "..P..", "..H..", ".....", "TTTTT", "IIIII", ".....", "..=..");
            // An intact slit's particles run from the moment the level loads.
            Assert.True(Tile(2, 5).transform.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
            // The vertical slit is turned 90 degrees and scaled; ice turns by quarters and mirrors at random,
            // tar flips at random with its liquid mirrored to match.
            Assert.Equal(90f, Tile(2, 5).transform.eulerAngles.z, 3);
            // The negative x scale mirrors it, and the show Board listing reports the same turn
            // and scale as text.
            Assert.Equal(new Vector3(-0.55f, 0.55f, 1), Tile(2, 5).transform.localScale);
            Assert.Contains("VerticalSlit(Clone): at 2,5; turned 90; scale -0.55,0.55;", Run("show Board"));
            bool turned = false, flipped = false;
            for (int x = 0; x < 5; x++)
            {
                Transform ice = Tile(x, 2).transform;
                // Adding 1 before Repeat keeps an angle a hair under a quarter turn from reading
                // as nearly 90. For example, 269.999 + 1 gives 0.999, which rounds to 1, where
                // 269.999 alone would give 89.999.
                Assert.Equal(1f, Mathf.Repeat(ice.eulerAngles.z + 1f, 90f), 2);
                Assert.Equal(1f, Mathf.Abs(ice.localScale.x));
                // The flags need only one of the five tiles to be turned or flipped.
                turned |= ice.eulerAngles.z > 1f || ice.localScale != Vector3.one;
                SpriteRenderer tar = Tile(x, 3).GetComponent<SpriteRenderer>();
                // The Inside child's scale is -1 on each axis the tar sprite flips.
                Assert.Equal(new Vector3(tar.flipX ? -1 : 1, tar.flipY ? -1 : 1, 1), tar.transform.Find("Inside").localScale);
                flipped |= tar.flipX || tar.flipY;
            }
            Assert.True(turned);
            Assert.True(flipped);
            // Down onto the pill, down into the slit, then out to the left breaks it.
            Move("DownArrow", "DownArrow", "LeftArrow");
            ParticleSystem particles = Tile(2, 5).transform.Find("Particles").GetComponent<ParticleSystem>();
            // A broken slit stops and clears its particles, stops its Sparks child and plays its
            // sound once.
            Assert.False(particles.isPlaying);
            Assert.Equal(0, particles.particleCount);
            Assert.False(particles.transform.Find("Sparks").GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(1, Tile(2, 5).GetComponent<AudioSource>().timesPlayed);
            // Undo plus two seconds bring back both the sprite and the particles.
            Run("key Z", "wait 2");
            Assert.True(particles.isPlaying);
            Assert.True(Tile(2, 5).GetComponent<SpriteRenderer>().enabled);
            // Tar stays alive once taken, and bubbles after a random 2 to 12 seconds.
            Move("DownArrow", "DownArrow");
            // After the undo the root is back in the slit, so two presses down reach the tar at
            // (2,3).
            Assert.True(MapLoader.IsTileActive(2, 3));
            // Twelve seconds covers the longest random delay, so the Bubble animator has a state.
            Run("wait 12");
            Animator bubble = Tile(2, 3).transform.Find("Bubble").GetComponent<Animator>();
            Assert.NotNull(bubble.currentState);
            // The clip's end sets the next bubble going.
            int frames = 0;
            while (!bubble.isPlayingClip && frames++ < 800) Run("wait 0.01");
            Assert.True(bubble.isPlayingClip);
        }

        [Fact]
        public void TheRootLineFollowsThePlayerAndBranchesSproutWanderAndGoOnUndo()
        {
            Save(Watched);
            Start();
            // A blank board: every press down is a plain one-tile move.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            LineRenderer line = Find<LineRenderer>("RootLine");
            int points = line.positionCount;
            Assert.True(line.enabled);
            // The line's last point is the player's start, (2,7), within Near's tolerance.
            Assert.Equal(new Vector3(2, 7), line.GetPosition(points - 1), new Near());
            // A spawn chance this high lets the test rely on branches sprouting during the three
            // moves.
            Find<curveDrawing>("RootLine").spawnChance = 1000f;
            Move("DownArrow", "DownArrow", "DownArrow");
            // Three one-tile moves add at least ten points, so each tile is drawn with several
            // points.
            Assert.True(line.positionCount >= points + 10);
            // guidance marks the root's own drawer, so filtering it out leaves only the branches.
            curveDrawing[] branches = Engine.Find("RootLine").GetComponentsInChildren<curveDrawing>().Where(c => !c.guidance).ToArray();
            Assert.NotEmpty(branches);
            // Branches draw their own line while they live, then stop.
            Assert.True(branches[0].GetComponent<LineRenderer>().positionCount > 2);
            Assert.False(branches[0].enabled);
            // The == test, not Assert.Null, also counts a destroyed Unity object as null.
            Assert.True(branches[0].drawer == null);
            // Three undos take back the three moves, and after four seconds no branch remains.
            Run("key Z", "key Z", "key Z", "wait 4");
            Assert.DoesNotContain(Engine.Find("RootLine").GetComponentsInChildren<curveDrawing>(), c => !c.guidance);
        }

        [Fact]
        public void SkinsTakeTheirGradientsAndOnlyTheOtherSkinsRunTheirWave()
        {
            Save(Watched);
            Start();
            // The gradients live on SaveManager's SkinsHolder. Each skin has a main gradient for
            // the root and a child gradient for branches.
            SkinsHolder holder = Find<SkinsHolder>("SaveManager");
            LineRenderer line = Find<LineRenderer>("RootLine");
            Assert.Equal(holder.normal.main.colorKeys[1].color, line.colorGradient.colorKeys[1].color);
            // The normal skin's key stays fixed over time.
            Run("wait 1");
            Assert.Equal(holder.normal.main.colorKeys[1].color, line.colorGradient.colorKeys[1].color);
            // Lava's end and middle key colours are read before the switch, for the fade checks
            // below.
            Color end = holder.lava.main.colorKeys[2].color, mid = holder.lava.main.colorKeys[1].color;
            Find<Skins>("RootLine").CurrentType = Skins.SkinTypes.lava;
            Run("wait 1");
            // The wave fades the middle key from the end colour to the middle one, then runs it along.
            Assert.Equal(Color.Lerp(end, mid, 0.5f), line.colorGradient.colorKeys[1].color, new NearColour());
            Assert.Equal(0.9999f, line.colorGradient.colorKeys[1].time);
            // The holder's own gradient is unchanged; only the line's copy is faded.
            Assert.Equal(mid, holder.lava.main.colorKeys[1].color);
            // About two seconds in, the fade has ended and the key has started moving down from
            // 0.9999.
            Run("wait 1.1");
            Assert.Equal(mid, line.colorGradient.colorKeys[1].color);
            Assert.True(line.colorGradient.colorKeys[1].time < 0.9999f);
            // A skin set on the root reaches its branches as their child gradient.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            // This forces a branch to sprout on the next move.
            Find<curveDrawing>("RootLine").spawnChance = 1000f;
            Move("DownArrow");
            LineRenderer branch = Engine.Find("RootLine").GetComponentsInChildren<curveDrawing>().First(c => !c.guidance).GetComponent<LineRenderer>();
            // Changing skin after the branch exists still recolours it with sapphire's child
            // gradient.
            Find<Skins>("RootLine").CurrentType = Skins.SkinTypes.sapphire;
            Assert.Equal(holder.sapphire.child.colorKeys[0].color, branch.colorGradient.colorKeys[0].color);
        }

        [Fact]
        public void ThePillGlowsWhileHeldAndTheUndoHintAndSpinnerShowWhenNeeded()
        {
            Save(Watched);
            Start();
            // The pill at (2,6) lies just below the start, with the rock it later breaks at (2,5).
            Play(".....", "..P..", "..R..", ".....", ".....", ".....", ".....", ".....");
            SpriteRenderer glow = Find<SpriteRenderer>("RootLine/Player/Glow");
            Assert.Equal(0f, glow.color.a);
            Run("key DownArrow", "wait 0.25");
            // A quarter second after the pill is taken the glow is partway in; a second later it
            // is fully opaque at full scale.
            Assert.InRange(glow.color.a, 0.05f, 0.95f);
            Run("wait 1");
            Assert.Equal(1f, glow.color.a);
            Assert.Equal(1f, glow.transform.localScale.x);
            // The glow holds its turn while the root turns under it.
            Assert.NotEqual(0f, Find<Transform>("RootLine/Player").eulerAngles.z, 1);
            Assert.Equal(0f, glow.transform.eulerAngles.z, 3);
            Assert.True(Find<ParticleSystem>("RootLine/Player/PillParticles").isPlaying);
            // Breaking the rock at (2,5) spends the pill: the glow shrinks to nothing and the pill
            // particles stop.
            Run("key DownArrow", "wait 2");
            Assert.Equal(0f, glow.transform.localScale.x);
            Assert.False(Find<ParticleSystem>("RootLine/Player/PillParticles").isPlaying);
            // Boxed in by rocks, the edge and its own root, no important move is open: the undo hint shows.
            Play("R....", "RR...", ".....", ".....", ".....", ".....", ".....", ".....");
            Assert.False(Find<Animator>("Canvas/UndoHint").GetBool("Show"));
            // Left to (1,7) leaves rock at (0,7) and at (1,6), the root at (2,7) and the edge
            // above, and only then does the hint show.
            Move("LeftArrow");
            Assert.True(Find<Animator>("Canvas/UndoHint").GetBool("Show"));
            // An undo pressed while a move runs spins until the move ends.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            Move("DownArrow");
            // The second press starts a move, and the Z that follows waits for it. When the wait
            // ends, the board shows that move taken back, leaving the root one row down.
            Run("key DownArrow", "key Z");
            Assert.True(Find<Animator>("Canvas/UndoButton/Spinner").GetBool("Spin"));
            Run("wait 2");
            Assert.False(Find<Animator>("Canvas/UndoButton/Spinner").GetBool("Spin"));
            Assert.Equal("...../..@../...../...../...../...../...../.....", Board());
        }

        [Fact]
        public void TheMenusEffectsDrawTurnSlowAndMoveTheCamera()
        {
            Save(Watched);
            Start();
            Text title = Find<Text>("Canvas/Menu/Title");
            Run("wait 0.3");
            // At 0.3 s the title is still being written, with the letters still to come inside a
            // colour tag. By 2.8 s it is plain text and its TextDrawer has turned itself off.
            Assert.StartsWith("<color=#323232", title.text);
            Run("wait 2.5");
            Assert.Equal("Grow Down", title.text);
            Assert.False(Find<UIEffects.TextDrawer>("Canvas/Menu/Title").enabled);
            float sun = Find<Transform>("Canvas/Menu/Sun").eulerAngles.z, leaf = Find<Transform>("Canvas/Menu/Tree/Leaf").eulerAngles.z;
            Run("wait 1");
            // Over one second the sun turns 18 degrees and the leaf 20.
            Assert.Equal(sun + 18f, Find<Transform>("Canvas/Menu/Sun").eulerAngles.z, 1);
            Assert.Equal(leaf + 20f, Find<Transform>("Canvas/Menu/Tree/Leaf").eulerAngles.z, 1);
            // Mr Hand slows with each touch, down to a thirtieth.
            SlowDownMrHand hand = Find<SlowDownMrHand>("MrHand");
            // Five SlowDown calls are enough to reach the lowest speed.
            for (int i = 0; i < 5; i++) hand.SlowDown();
            Assert.Equal(1f / 30f, Find<Animator>("MrHand").GetFloat("Speed"));
            // The camera keeps the board's bottom in view at any aspect.
            Camera camera = Find<Camera>("Main Camera");
            // At aspect 0.5 the orthographic size becomes 6.75, and the bottom edge of the screen
            // sits at world y -1.5.
            camera.aspect = 0.5f;
            Run("wait 0.1");
            Assert.Equal(6.75f, camera.orthographicSize, 3);
            Assert.Equal(-1.5f, camera.ScreenToWorldPoint(Vector3.zero).y, 3);
            // Picking a level hides the menu and starts the camera animation. The player begins
            // transparent and is partway faded in after 2.2 s.
            Run("click Canvas/Menu/WorldSelect/Levels/Level1", "wait 0.1");
            Assert.Equal("CameraToGameBoard", Find<Animator>("Main Camera").currentState);
            Assert.Equal("Hide", Find<Animator>("Canvas/Menu").currentState);
            Assert.Equal(0f, Find<SpriteRenderer>("RootLine/Player").color.a);
            Run("wait 2.2");
            Assert.InRange(Find<SpriteRenderer>("RootLine/Player").color.a, 0.1f, 0.9f);
            // Going back to the menu plays the camera animation with a negative speed.
            Find<CameraMoving>("Main Camera").MoveCameraToMainMenu();
            Assert.True(Find<Animator>("Main Camera").GetFloat("speed") < 0);
        }

        [Fact]
        public void StarsPlayTheirParticlesAndSoundAndSayWhenTheyAreMissing()
        {
            Save(Watched);
            Start();
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            // Seven presses down cross the empty board. With no fertilizer, StarCount gives three
            // stars, so every star sparkles and sounds once.
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 2");
            for (int i = 1; i <= 3; i++)
            {
                Assert.True(Find<ParticleSystem>("Canvas/ResultPanel/Star" + i + "/Sparkle").isPlaying);
                Assert.Equal(1, Find<AudioSource>("Canvas/ResultPanel/Star" + i).timesPlayed);
            }
            // A StarAnimationHelper with nothing assigned logs a message that names its game
            // object.
            LevelEnd.StarAnimationHelper star = new GameObject("Lonely").AddComponent<LevelEnd.StarAnimationHelper>();
            star.PlayThatPS();
            star.MakeSound();
            Assert.Contains("Lonely did not have a set ps", session.TakeLog());
        }

        [Fact]
        public void TypedLettersBeforeThePointAreWholeAndTheOneAtItFadesAndGrows()
        {
            Save(Watched);
            Start();
            Text text = new GameObject("Line").AddComponent<Text>();
            TextControlBehavior typing = new TextControlBehavior { message = "abcd", duration = 0.2f, point = 0.5f };
            typing.ProcessFrame(default(UnityEngine.Playables.Playable), default(UnityEngine.Playables.FrameData), text);
            // Letters start 0.2 apart: a and b are whole at 0.5, c is half in, d not yet.
            Assert.Equal("ab<color=#3232327F><size=7>c</size></color>", text.text);
            // At point 1 every letter is whole and no tags remain.
            typing.point = 1f;
            typing.ProcessFrame(default(UnityEngine.Playables.Playable), default(UnityEngine.Playables.FrameData), text);
            Assert.Equal("abcd", text.text);
        }

        [Fact]
        public void TheLineFixerNormalizesALineAndShiftsItsChildren()
        {
            Save(Watched);
            Start();
            GameObject parent = new GameObject("Lines");
            LineRenderer main = parent.AddComponent<LineRenderer>();
            main.positionCount = 2;
            main.SetPosition(0, new Vector3(1, 2));
            main.SetPosition(1, new Vector3(3, 5));
            GameObject child = new GameObject("Child");
            child.transform.SetParent(parent.transform);
            LineRenderer other = child.AddComponent<LineRenderer>();
            other.positionCount = 1;
            other.SetPosition(0, new Vector3(4, 4));
            LindRendererFixerScript fixer = parent.AddComponent<LindRendererFixerScript>();
            fixer.lineParent = main;
            fixer.moveBy = new Vector3(1, 1);
            // Normalize moves the main line so its first point is the origin: (1,2) and (3,5)
            // become (0,0) and (2,3). MoveChildren then shifts each child line back by moveBy:
            // (4,4) less (1,1) gives (3,3).
            fixer.Normalize();
            fixer.MoveChildren();
            Assert.Equal(Vector3.zero, main.GetPosition(0));
            Assert.Equal(new Vector3(2, 3), main.GetPosition(1));
            Assert.Equal(new Vector3(3, 3), other.GetPosition(0));
        }

        /// <summary>
        /// Only r, g and b count, and their differences must sum to under 0.05; alpha is ignored.
        /// The constant hash sends every comparison to Equals.
        /// </summary>
        class NearColour : System.Collections.Generic.IEqualityComparer<Color>
        {
            public bool Equals(Color a, Color b) { return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) < 0.05f; }
            public int GetHashCode(Color c) { return 0; }
        }

        /// <summary>
        /// Two positions count as equal when they are less than 0.25 units apart; the constant hash
        /// again leaves the decision to Equals.
        /// </summary>
        class Near : System.Collections.Generic.IEqualityComparer<Vector3>
        {
            public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.25f; }
            public int GetHashCode(Vector3 v) { return 0; }
        }
    }
}
