// Stand-in for DOTween (DG.Tweening): a small working tween engine with only what the scripts call.
// Tweens step with the engine stand-in's frames. Not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { InOutSine, OutQuad }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal Func<float, bool> m_Apply;   // sets the value at eased progress 0..1; false once the target is gone
        internal float m_Duration, m_Elapsed;
        internal int m_Loops = 1, m_LoopsDone;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
    }

    public class Tweener : Tween
    {
        public Tweener SetEase(Ease ease) { m_Ease = ease; return this; }
        public Tweener SetLoops(int loops, LoopType loopType) { m_Loops = loops; m_LoopType = loopType; return this; }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        /// <summary>
        /// Here tweens advance after every LateUpdate of the frame, while DOTween advances normal
        /// tweens in its own Update.
        /// </summary>
        static DOTween() { StandIn.frameHooks += Step; }

        internal static Tweener To<T>(UnityEngine.Object target, T from, T to, float duration, Func<T, T, float, T> lerp, Action<T> set)
        {
            var t = new Tweener { m_Duration = duration };
            t.m_Apply = p => { if (!target) return false; set(lerp(from, to, p)); return true; };
            s_Tweens.Add(t);
            return t;
        }

        static float Eval(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        // dt < 0: the scene was cleared.
        static void Step(float dt)
        {
            if (dt < 0) { s_Tweens.Clear(); return; }
            foreach (var t in s_Tweens.ToArray())
            {
                t.m_Elapsed += dt;
                bool finished = false;
                while (t.m_Elapsed >= t.m_Duration && !finished)
                {
                    t.m_LoopsDone++;
                    finished = t.m_Loops != -1 && t.m_LoopsDone >= t.m_Loops;
                    if (!finished) t.m_Elapsed -= Math.Max(t.m_Duration, 1e-6f);
                }
                float p = finished ? 1 : t.m_Elapsed / Math.Max(t.m_Duration, 1e-6f);
                int loop = finished ? t.m_LoopsDone - 1 : t.m_LoopsDone;   // the loop p is in; Yoyo plays odd loops backwards
                bool backwards = t.m_LoopType == LoopType.Yoyo && loop % 2 == 1;
                float e = Eval(t.m_Ease, p);
                if (!t.m_Apply(backwards ? 1 - e : e) || finished) s_Tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Each shortcut here reads the start value when the tween is created; DOTween reads it
        /// when the tween first updates.
        /// </summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, target.localScale, endValue, duration, Vector3.LerpUnclamped, v => target.localScale = v);
        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            DOTween.To(target, target.color, endValue, duration, Color.Lerp, c => target.color = c);
    }
}
