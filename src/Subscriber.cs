/*
 * Contract for objects that receive a parameterless UpdateSubscriber call.
 */
using UnityEngine;

public interface Subscriber
{
    void UpdateSubscriber();
}
