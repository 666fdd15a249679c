/*
 * Holds a current and maximum count, an end flag and an end time.
 */
using UnityEngine;
using System;

public class SmileBoxData 
{
    public int nowNum;
    public int MaxNum;
    public bool isEnd;
    public DateTime endTime;

}
