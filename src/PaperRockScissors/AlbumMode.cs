/*
 * Defines AlbumMode, a serializable enum with values ShowAll and OneView.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace PaperRockScissors
{
    [System.Serializable]
    public enum AlbumMode
    {
        ShowAll,
        OneView
    }
}
