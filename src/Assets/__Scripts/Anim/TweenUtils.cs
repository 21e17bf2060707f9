/*
 * Staggers a horizontal DOTween slide over a list of objects. Each slide takes 0.3 s and starts
 * 0.1 s after the previous one. onComplete runs once, when the last tween ends.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace QuaroNor
{
    public class TweenUtils
    {
        const float MOVE_DURATION = 0.3f;
        const float DELAY_BETWEEN_OBJECTS = 0.1f;

        // moving in: each object slides from `distance` aside into its place; moving out: each slides `distance` away
        public static void moveObjects(List<GameObject> objects, float distance, Ease ease, bool isMoveIn, TweenCallback onComplete)
        {
            // With no objects there is no tween to finish, so onComplete runs at once.
            if (objects.Count == 0 && onComplete != null)
            {
                onComplete();
            }
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].SetActive(true);
                Tweener tween = objects[i].transform.DOLocalMoveX(distance, MOVE_DURATION);
                if (isMoveIn)
                {
                    // From(true) makes distance relative: the object starts that far aside and
                    // ends in its place.
                    tween.From(true);
                }
                else
                {
                    tween.SetRelative();
                }
                // With three objects the delays are 0, 0.1 and 0.2 s, so the last ends at 0.5 s.
                tween.SetEase(ease).SetDelay(i * DELAY_BETWEEN_OBJECTS);
                if (i == objects.Count - 1)
                {
                    tween.OnComplete(onComplete);
                }
            }
        }
    }
}
