/*
 * Shape of the JSON read for the phase-one end screen: a title and a body text.
 */
using System;
using UnityEngine;

[System.Serializable]
class EndScreenData
{
    public string title;
    public string text;
}
