/*
 * While the clue matcher lives, each question answered in its investigation is marked as
 * GUI-dismissed, and the returned markers are kept. On destruction the handler is unsubscribed,
 * every marker is disposed and the list is cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belviro.Core;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherQuestionGuiDismissal : MonoBehaviour
    {
        void Start()
        {
            var matcher = GetComponent<ClueMatcher>();

            var investigation = matcher.Investigation;

            var evs = ComponentEvents.Get(gameObject);

            var disposables = new List<IDisposable>();

            Action<Question> addToList = q =>
            {
                // The marker is not disposed here; it stays in the list until the object is
                // destroyed.
                var marker = q.MarkGuiDismissed();
                disposables.Add(marker);
            };

            investigation.QuestionAnswered += addToList;
            evs.Destroyed += () =>
            {
                investigation.QuestionAnswered -= addToList;
            };

            evs.Destroyed += () =>
            {
                foreach (var d in disposables)
                    d.Dispose();

                disposables.Clear();
            };
        }
    }
}
