/*
 * Castle status type that adds nothing to the BaseStatus state numbers and checks.
 */
using UnityEngine;

public class CastleStatus : BaseStatus
{
}
