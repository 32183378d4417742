/*
 * Loads images for a list of course items, with at most eight loads running at once.
 * DownloadListImageAsync creates the shared static semaphore on first use and starts one load per
 * item. In mode 6 a load fetches avatar and thumbnail, and in other modes only the thumbnail. It
 * then waits for all of them.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using jp.co.galvivio.Application.RoomManagement;

public class CourseLoaderHelper : MonoBehaviour
{
    public static SemaphoreSlim semaphore;
    public async Task DownloadListImageAsync(List<UIItemListCourse> listCourse)
    {

        // The semaphore is created once and stored statically, so overlapping calls share the same limit.
        if (semaphore == null)
            semaphore = new SemaphoreSlim(8, 8);
        List<Task> tasks = new List<Task>();
        for (int i = 0; i < listCourse.Count; i++)
        {
            if(RoomManager.mode == 6)
            tasks.Add(LoadShareRide(listCourse[i]));
            else
            {
                tasks.Add(LoadTrainning(listCourse[i]));
                
            }
        }
        // If any load fails, the exception surfaces here once every task has finished.
        await Task.WhenAll(tasks);
    }

    /// <summary>
    /// Needs the semaphore to be created by DownloadListImageAsync beforehand. The slot is released
    /// in finally, so a failed load still frees it.
    /// </summary>
    public async Task LoadShareRide(UIItemListCourse course)
    {
            await semaphore.WaitAsync();
            try
            {
            await Task.WhenAll(new List<Task>() {
            course.LoadAvatar(),
            course.LoadThumbanil()});
            }
            finally
            {
            semaphore.Release(); 
            }
    }
    public async Task LoadTrainning(UIItemListCourse course)
    {
            await semaphore.WaitAsync();
            try
            {
            await Task.WhenAll(new List<Task>() {
            course.LoadThumbanil()});
            }
            finally
            {
            semaphore.Release(); 
            }

    }
}
