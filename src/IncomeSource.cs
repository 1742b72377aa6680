/*
 * Plain holder for one IncomeDisplay reference, with no behaviour.
 */
using UnityEngine;

public class IncomeSource
{
    public IncomeDisplay DisplayInstance;
}
