/*
 * Stands in for VoxelBusters Native Plugins' share sheet: ShowView logs what is shared to stderr
 * and reports the sheet closed on the next frame.
 */
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public delegate void SharingCompletion(eShareResult _result);

    public class ShareSheet
    {
        public string Text { get; set; }
        public bool HasScreenShot { get; private set; }

        public void AttachScreenShot()
        {
            HasScreenShot = true;
        }
    }

    public static class NPBinding
    {
        public static readonly NativeUI UI = new NativeUI();
        public static readonly Sharing Sharing = new Sharing();
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet shareSheet, SharingCompletion onCompletion)
        {
            Console.Error.WriteLine("share: \"" + shareSheet.Text + "\"" + (shareSheet.HasScreenShot ? " with screenshot" : ""));
            EngineHost.Post(() => onCompletion(eShareResult.CLOSED));
        }
    }
}
