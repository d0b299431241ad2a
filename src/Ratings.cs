/*
 * Serialized by the browser to answer a page's rating query.
 */
using System;
using UnityEngine;

[Serializable]
public class Ratings
{
    public float avg;
    public int[] ratings;
}
