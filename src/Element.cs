/*
 * Serializable pool entry: source Transform, copy count, whether copies are disabled after
 * creation, and the script the element uses.
 */
using System;
using UnityEngine;

[Serializable]
public class Element
{
    [Header("Оригинальный трансформ")] public Transform _transform;

    [Header("Количество элементов в пуле")]
    public int _countElements;

    [Header("Отключать объекты после создания")]
    public bool _disabledAfterCreate;

    [Header("Скрипт который будет использоваться в элементе")]
    public MonoBehaviour _monoBehaviour;
}
