/*
 * Keeps one Pool per Element, built in Init and reached by EPoolType index, so the order of
 * _elements must match that enum. Each Pool instantiates _countElements copies under the
 * collection's transform up front. GetElement hands out a free copy and makes a new one when none
 * is free; FreeElement marks a copy free again. With _disabledAfterCreate set, copies stay
 * inactive while free and are activated when handed out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of ready-made copies, one per Element: the copies are made at Init and handed out and
/// taken back instead of being created and destroyed during play.
/// </summary>
public class PoolCollection : MonoSingleton<PoolCollection>
{
    [SerializeField] private Element[] _elements;

    /// <summary>
    /// Built in Init; GetPool goes through Instance, which runs Init first if Awake has not run
    /// yet.
    /// </summary>
    private Pool[] _pools;

    public override void Init()
    {
        base.Init();
        _pools = new Pool[_elements.Length];
        for (int i = 0; i < _elements.Length; i++)
        {
            _pools[i] = new Pool(_elements[i], transform);
        }
    }

    public static Pool GetPool(EPoolType type)
    {
        // A type whose number is past the end of _elements throws IndexOutOfRangeException.
        return Instance._pools[(int)type];
    }

    public class Pool
    {
        private readonly Element _element;
        private readonly Transform _parent;
        private readonly List<PoolItem> _items = new List<PoolItem>();

        public Pool(Element element, Transform parent)
        {
            _element = element;
            _parent = parent;
            for (int i = 0; i < element._countElements; i++)
            {
                _items.Add(CreateItem());
            }
        }

        /// <summary>
        /// A free copy; when all are in use, one more is made.
        /// </summary>
        public PoolItem GetElement()
        {
            // Linear search in creation order, so the earliest-made free copy is reused first.
            PoolItem item = _items.Find(i => i._isFree);
            if (item == null)
            {
                item = CreateItem();
                _items.Add(item);
            }
            item._isFree = false;
            if (_element._disabledAfterCreate)
            {
                item._transform.gameObject.SetActive(true);
            }
            return item;
        }

        public void FreeElement(Transform element)
        {
            // A transform this pool did not make is ignored, and freeing a copy twice just leaves
            // it free.
            PoolItem item = _items.Find(i => i._transform == element);
            if (item == null)
            {
                return;
            }
            item._isFree = true;
            if (_element._disabledAfterCreate)
            {
                item._transform.gameObject.SetActive(false);
            }
        }

        private PoolItem CreateItem()
        {
            PoolItem item = new PoolItem();
            item._transform = Object.Instantiate(_element._transform);
            item._transform.parent = _parent;
            if (_element._disabledAfterCreate)
            {
                item._transform.gameObject.SetActive(false);
            }
            if (_element._monoBehaviour != null)
            {
                // The copy's component of the same type as the element's script, looked up once
                // here; it stays null when the element names no script.
                item._script = (MonoBehaviour)item._transform.GetComponent(_element._monoBehaviour.GetType());
            }
            item._isFree = true;
            return item;
        }
    }

    public class PoolItem
    {
        public Transform _transform;
        public MonoBehaviour _script;
        /// <summary>
        /// GetElement and FreeElement keep this flag in step with handing copies out and taking
        /// them back.
        /// </summary>
        internal bool _isFree;
    }
}
