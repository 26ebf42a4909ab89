// Stand-in for DOTween (DG.Tweening): tween settings and callbacks (a small working replacement written from this project's callers).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>An id for DOTween.Kill (strings compare by value).</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
                t.id = id;
            return t;
        }

        /// <summary>A target for DOTween.Kill (shortcut tweens already target what they animate).</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
                t.target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }

        /// <summary>Fires when the tween first starts playing.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onStart = action;
            return t;
        }

        /// <summary>Fires when the tween reaches its end (before OnKill).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        /// <summary>Fires when the tween dies, completed or killed.</summary>
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onKill = action;
            return t;
        }
    }
}
