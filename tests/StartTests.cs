/*
 * Exercises the start-up flow and two loading-screen helpers through a GameHost that advances
 * simulated time with Wait. The intro test follows one host from the first frames through the
 * switch to LoadScene. The other tests start directly in LoadScene. They check the loading caption
 * cycle, that a looping Tweener's tween ends when its object is destroyed, and that a Japanese
 * system language picks the Japanese title.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroShowsSecondLogoThenLoadScreenWithSignInButtons()
        {
            using GameHost host = Play.Start();
            Assert.False(host.Active("UILayer/_logoImage2"));
            // After 0.4 s the second logo is shown while Intro is still the active scene; after 2
            // s in all, LoadScene has replaced it.
            host.Wait(0.4f);
            Assert.True(host.Active("UILayer/_logoImage2"));
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            host.Wait(1.6f);
            Assert.Equal("LoadScene", SceneManager.GetActiveScene().name);
            Assert.True(host.Active("LoadScene/_titleBase"));
            Assert.False(host.Active("LoadScene/_titleJapan"));
            Assert.True(host.Active("UILayer/_btnGuest"));
            Assert.True(host.Active("UILayer/_btnFacebook"));
            Assert.True(host.Active("UILayer/_btnGameService"));
            Assert.False(host.Active("UILayer/_btnPlay"));
            Assert.Contains(host.Log, l => l.Contains("banner Medium hidden"));
        }

        [Fact]
        public void LoadingCaptionCyclesEveryFifthOfASecond()
        {
            using GameHost host = Play.Start("LoadScene");
            Text caption = host.Find("UILayer/Loading").transform.GetChild(2).GetComponent<Text>();
            var seen = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 30; i++)
            {
                host.Wait(1f / 30f);
                // Over 30 samples in one second, only non-empty captions that differ from the last
                // kept one are recorded, so repeated frames collapse; seen[^1] is the last entry.
                if (caption.text != "" && (seen.Count == 0 || seen[^1] != caption.text)) seen.Add(caption.text);
            }
            // At a fifth of a second per step, one second covers five captions, the fifth wrapping
            // back to Loading.
            Assert.Equal(new[] { "Loading", "Loading.", "Loading..", "Loading...", "Loading" }, seen.Take(5));
        }

        [Fact]
        public void ALoopingTweenerStopsWithItsObject()
        {
            using GameHost host = Play.Start("LoadScene");
            var go = new GameObject("Pulse");
            Tweener tweener = go.AddComponent<Tweener>();
            (tweener.m_tweenType, tweener.m_isLoop, tweener.m_duration, tweener.m_value) = (TweenType.LocalScale, true, 1f, Vector3.one * 2f);
            host.Wait(0.5f);
            // The transform is kept so it can still be passed to Kill as the tween target after
            // its object is gone.
            Transform t = go.transform;
            Object.Destroy(go);
            host.Wait(0.1f);
            // Kill returns the number of tweens it stopped, so zero means none survived the
            // destroy.
            Assert.Equal(0, DG.Tweening.DOTween.Kill(t));
        }

        [Fact]
        public void JapaneseSystemShowsJapaneseTitle()
        {
            // Set before the host starts; the finally block restores English so later tests see
            // the default title.
            Application.systemLanguage = SystemLanguage.Japanese;
            try
            {
                using GameHost host = Play.Start("LoadScene");
                Assert.True(host.Active("LoadScene/_titleJapan"));
                Assert.False(host.Active("LoadScene/_titleBase"));
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
        }
    }
}
