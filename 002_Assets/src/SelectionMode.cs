/*
 * Selection mode choices: Random is zero and RandomNoRepeat is one.
 */
using System;

public enum SelectionMode
{
Random,
RandomNoRepeat,
}
