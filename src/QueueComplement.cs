using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for the paint queues of PaintDirtManager.
/// </summary>
public static class QueueComplement
{
    /// <summary>
    /// Closer than this (world units) counts as the same spot.
    /// </summary>
    const float SimilarDistance = 0.1f;

    /// <summary>
    /// True when the queue already holds a request of the same dirt type at nearly the same
    /// position, so the new one would only paint the same stamp again.
    /// </summary>
    public static bool HasSimilar(Queue<PaintRequest> queue, PaintRequest request)
    {
        foreach (PaintRequest queued in queue)
        {
            if (queued.dirtType == request.dirtType && Vector3.Distance(queued.position, request.position) < SimilarDistance)
            {
                return true;
            }
        }
        return false;
    }
}
