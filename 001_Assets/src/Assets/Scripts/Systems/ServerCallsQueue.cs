/*
 * Runs server calls of one type strictly one at a time, in the order they were enqueued. Enqueue
 * wraps a call and its success and error callbacks in an Operation and appends it to a list.
 * PerformNext takes the head off the list and sends it; either reply callback clears the running
 * flag, fires the matching callback and calls PerformNext again, so the queue drains itself. While
 * two or more operations wait, a localized loading popup is shown; PerformNext hides it when it
 * finds the list empty.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Utils.Localization;
using UnityEngine;

namespace Zaltanix.Zombies.Systems
{
    public class ServerCallsQueue<T> where T : CallBase
    {
        /// <summary>
        /// Counts every enqueue ever made and is never decreased, not even by Clear, so Ids stay
        /// unique: two calls whose command is "x" get "x_0" and "x_1".
        /// </summary>
        private int _operationsCount;
        private readonly List<Operation> _operations;
        private readonly UIController _uiController;
        private readonly string _typeName;
        /// <summary>
        /// Set just before a call is sent and cleared at the start of either reply callback; this
        /// flag is what stops a second call from starting while one is in flight.
        /// </summary>
        private bool _isOperationRunning;

        public ServerCallsQueue(UIController uiController)
        {
            _operations = new List<Operation>();
            _uiController = uiController;
            _typeName = typeof(T).Name;
        }

        public int Count => _operations.Count;

        public bool HasQueuedOperation => Count > 0;

        public void Enqueue(T call, Action onSuccess = null, Action onError = null)
        {
            // Built before the count is incremented, so the Id suffix is the number of earlier
            // enqueues.
            var operation = new Operation
            {
                Id = $"{call.command}_{_operationsCount}",
                Call = call,
                OnSuccess = onSuccess,
                OnError = onError,
            };
            _operations.Add(operation);
            Debug.Log($"#Queue<{_typeName}># Enqueued {operation.Id}");

            _operationsCount++;

            // Count never includes the call in flight. With A running and the list empty,
            // enqueuing B gives Count 1 and goes to PerformNext, which returns on the running
            // flag. Enqueuing C then gives Count 2 and shows the popup. When A replies B is sent,
            // then C, and the next PerformNext hides the popup.
            if (Count > 1)
            {
                Debug.Log($"#Queue<{_typeName}># Other operation in process. {operation.Id} waiting.");

                var localizedText = LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI);
                _uiController.ShowLoadingPopup(localizedText);
            }
            else
            {
                Debug.Log($"#Queue<{_typeName}># No other operation. Performing {operation.Id} now!");
                PerformNext();
            }
        }

        private Operation GetNext()
        {
            if (Count < 0)
                return new Operation();

            var item = _operations[0];
            return item;
        }

        private void Remove(Operation operation)
        {
            _operations.Remove(operation);
            Debug.Log($"#Queue<{_typeName}># Removed {operation.Id}");
        }

        public void PerformNext()
        {
            // The popup is hidden here rather than in the callbacks, so it stays up until the last
            // waiting operation has replied.
            if (!HasQueuedOperation)
            {
                Debug.Log($"#Queue<{_typeName}># No more operations left.");
                _uiController.HideLoadingPopup();
                return;
            }

            // Leaves the new operation waiting in the list; the reply callback of the running call
            // will pick it up.
            if (_isOperationRunning)
                return;

            var operation = GetNext();
            // The operation leaves the list before its call is sent, so Count holds only waiting
            // operations.
            Remove(operation);

            _isOperationRunning = true;
            Debug.Log($"#Queue<{_typeName}># Performing {operation.Id}");
            operation.Call.Call(reply =>
            {
                // The flag is cleared before the caller's callback runs. An Enqueue made inside
                // OnSuccess with nothing else waiting therefore starts its call at once.
                _isOperationRunning = false;
                Debug.Log($"#Queue<{_typeName}># Finished with success {operation.Id}");
                operation.OnSuccess?.Invoke();
                PerformNext();
            }, reply =>
            {
                _isOperationRunning = false;
                Debug.Log($"#Queue<{_typeName}># Finished with error {operation.Id}");
                Remove(operation);
                operation.OnError?.Invoke();
                PerformNext();
            });
        }

        /// <summary>
        /// Get rid of all queued operations without callbacks being called. Nothing else is changed.
        /// </summary>
        public void Clear()
        {
            _operations.Clear();
        }

        /// <summary>
        /// A value type, so Remove finds the entry by comparing field values; the unique Id keeps
        /// it from matching a different operation.
        /// </summary>
        private struct Operation
        {
            public string Id;
            public T Call;
            public Action OnSuccess;
            public Action OnError;
        }
    }
}
