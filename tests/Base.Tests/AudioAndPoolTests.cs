/*
 * Tests for the audio and pool managers, each run after Sample.Start has written the sample files
 * and started Core. The audio test creates two sounds, waits for their load callbacks, then plays,
 * stops and destroys them and adds listeners. The pool test creates pools from a Resources path, a
 * bundle path and a template object, pumps frames until all five callbacks have fired, then lends
 * copies out, takes them back and destroys the pools. Both tests read the shared static managers
 * on Core, so each one starts Core again before it runs.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

namespace Base.Tests
{
    public class AudioAndPoolTests
    {
        [Fact]
        public void AudioManagerCreatesPlaysStopsAndDestroysSounds()
        {
            Sample.Start();
            var created = new List<CreateAudioResult>();
            var bound = new GameObject("Player");
            // A null bind object puts the source on AudioManager.DefaultBindGo, as checked below,
            // and "s" comes back as AsyncState in the load callback.
            Audio click = Core.AudioMgr.CreateAudio(AssetPriorityLevel.High, "sounds/click", null, r => created.Add(r), "s");
            Audio other = Core.AudioMgr.CreateAudio(AssetPriorityLevel.High, "sounds/click2", bound, r => created.Add(r), null);
            // A second create for a path that already has an Audio returns null, and so does an
            // empty path.
            Assert.Null(Core.AudioMgr.CreateAudio(AssetPriorityLevel.High, "sounds/click", null, null, null));
            Assert.Null(Core.AudioMgr.CreateAudio(AssetPriorityLevel.High, "", null, null, null));
            // Only sounds/click has a file under Resources. The test expects exactly one callback,
            // even after three more frames, yet the Audio for click2 still exists and is listed.
            Sample.Pump(() => created.Count == 1);
            Sample.Frames(3);

            Assert.Single(created);
            Assert.Equal(("sounds/click", "s"), (created[0].AssetPath, created[0].AsyncState));
            Assert.Same(AudioManager.DefaultBindGo, click.Source.gameObject);
            Assert.Same(bound, other.Source.gameObject);
            Assert.False(click.Source.playOnAwake);
            Assert.Equal(new[] { "sounds/click", "sounds/click2" }, Core.AudioMgr.GetAudioList());

            Core.AudioMgr.PlayAudio("sounds/click");
            // Playing a sound that is already playing leaves it playing. replay: true then starts
            // it again after the stop.
            Core.AudioMgr.PlayAudio("sounds/click");
            Assert.True(click.Source.isPlaying);
            Core.AudioMgr.StopAudio("sounds/click");
            Assert.False(click.Source.isPlaying);
            Core.AudioMgr.PlayAudio("sounds/click", replay: true);
            Assert.True(click.Source.isPlaying);

            Core.AudioMgr.DestoryAudio("sounds/click");
            // The Unity == operator is used here because the destroyed AudioSource is not a C#
            // null, but it compares equal to null.
            Assert.True(click.Source == null);
            Assert.Null(Core.AudioMgr.GetAudio("sounds/click"));
            Core.AudioMgr.DestoryAll();
            Assert.Empty(Core.AudioMgr.GetAudioList());

            Core.AudioMgr.CreateListener(bound);
            // A null argument puts the listener on DefaultBindGo, as the second assert shows.
            Core.AudioMgr.CreateListener(null);
            Assert.NotNull(bound.GetComponent<AudioListener>());
            Assert.NotNull(AudioManager.DefaultBindGo.GetComponent<AudioListener>());
        }

        [Fact]
        public void PoolManagerLendsAndTakesBackCopies()
        {
            Sample.Start();
            int done = 0;
            Core.PoolMgr.CreatePool("enemy", AssetPriorityLevel.High, AssetType.Resources, 2, () => done++);
            // A second CreatePool for "enemy" still fires its callback, since the pump waits for
            // five callbacks from five calls. "nothing" has no file but completes too.
            Core.PoolMgr.CreatePool("enemy", AssetPriorityLevel.Low, AssetType.Bundle, 1, () => done++);
            Core.PoolMgr.CreatePool("ui/hero/hero", AssetPriorityLevel.Low, AssetType.Bundle, 1, () => done++);
            Core.PoolMgr.CreatePool("nothing", AssetPriorityLevel.Low, AssetType.Resources, 1, () => done++);
            var template = new GameObject("Coin");
            Core.PoolMgr.CreatePoolFromObj("coin", template, 1, () => done++);
            // Before any frame has run, the pool is not ready and lends nothing.
            Assert.Null(Core.PoolMgr.GetObjectFromPool("enemy"));
            Sample.Pump(() => done == 5);

            var enemies = new List<GameObject>();
            // Four requests on a pool created with a count of 2 still give four distinct active
            // copies, all under PoolHolder.
            for (int i = 0; i < 4; i++)
                enemies.Add(Core.PoolMgr.GetObjectFromPool("enemy"));
            Assert.All(enemies, e => Assert.True(e.activeSelf));
            Assert.All(enemies, e => Assert.Same(Core.PoolMgr.PoolHolder.transform, e.transform.parent));
            Assert.Equal(4, new HashSet<GameObject>(enemies).Count);
            Assert.Equal("enemy(Clone)", enemies[0].name);
            // The copy is named after the last path segment, "hero", plus Unity's "(Clone)"
            // suffix.
            Assert.Equal("hero(Clone)", Core.PoolMgr.GetObjectFromPool("ui/hero/hero").name);
            Assert.Equal("Coin(Clone)", Core.PoolMgr.GetObjectFromPool("coin").name);
            Assert.Null(Core.PoolMgr.GetObjectFromPool("nothing"));
            Assert.Null(Core.PoolMgr.GetObjectFromPool("unknown"));

            // The parent is cleared first, so the next assert shows that returning the object
            // moves it back under PoolHolder and deactivates it.
            enemies[0].transform.parent = null;
            Core.PoolMgr.ReturnObjectToPool("enemy", enemies[0]);
            Assert.False(enemies[0].activeSelf);
            Assert.Same(Core.PoolMgr.PoolHolder.transform, enemies[0].transform.parent);
            Assert.Same(enemies[0], Core.PoolMgr.GetObjectFromPool("enemy"));

            var stray = new GameObject("Stray");
            // Returning an object to a pool that does not exist destroys the object.
            Core.PoolMgr.ReturnObjectToPool("unknown", stray);
            Assert.True(stray == null);

            // Destroying a pool also destroys the copies it lent out, not just the idle ones.
            Core.PoolMgr.DestoryPool("enemy");
            Assert.False(Core.PoolMgr.DoesPoolExist("enemy"));
            Assert.All(enemies, e => Assert.True(e == null));
            Assert.True(Core.PoolMgr.DoesPoolExist("coin"));
            // Reset removes every pool, but the template object passed to CreatePoolFromObj
            // survives.
            Core.PoolMgr.Reset();
            Assert.False(Core.PoolMgr.DoesPoolExist("coin"));
            Assert.True(template != null);
        }
    }
}
