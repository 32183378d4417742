/*
 * Polls the image top-display request every 30 seconds, starting in Start, and stops once
 * OnDestroy cancels the token source created there.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Networking;
using Networking.RestResponses;
using UniRx.Async;
using UnityEngine;
using Random = UnityEngine.Random;

public class MaintenanceTracking : MonoBehaviour
{
    private CancellationTokenSource cts;
    
    private void Start()
    {
        cts = new CancellationTokenSource();
        Track(cts.Token).Forget();
    }

    private async UniTaskVoid Track(CancellationToken cancellationToken)
    {
        while (true)
        {
            // The request itself is awaited without the token, so cancellation takes effect at the
            // delay or at this check on the next pass.
            cancellationToken.ThrowIfCancellationRequested();
            await Api.Images.GetTopDisplay();
            await UniTask.Delay(TimeSpan.FromSeconds(30), cancellationToken: cancellationToken);
        }
    }

    private void OnDestroy()
    {
        cts.Cancel();
    }
}
