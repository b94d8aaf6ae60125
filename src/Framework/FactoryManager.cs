/*
 * Hands out one instance of each factory type, creating it the first time its property is read and
 * returning that same object on every later read. Because each factory lives as long as this
 * manager, any state kept inside a factory, such as the view pool in UIViewFactory, is shared by
 * every caller. InstantiateInstance is a static helper that clones a prefab under a parent
 * transform, and UIViewFactory uses it to build views.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// The lazy getters take no lock: each one checks its field for null, builds the factory if
    /// needed and stores it before returning.
    /// </summary>
    public class FactoryManager : Singleton<FactoryManager>
    {
        /// <summary>
        /// Stays null until the UIViewFactory property is first read, and the property never resets
        /// it.
        /// </summary>
        private UIViewFactory _uiViewFactory;

        /// <summary>
        /// Every read after the first returns the same factory, so views pooled by it persist
        /// across callers.
        /// </summary>
        public UIViewFactory UIViewFactory
        {
            get
            {
                if (_uiViewFactory == null)
                {
                    _uiViewFactory = new UIViewFactory();
                }

                return _uiViewFactory;
            }
        }

        /// <summary>
        /// Object.Instantiate with a parent keeps the prefab's local position, rotation and scale
        /// relative to root; a null root places the clone at the scene root, and a null prefab
        /// makes Instantiate throw.
        /// </summary>
        public static GameObject InstantiateInstance(GameObject prefab, Transform root)
        {
            return MonoBehaviour.Instantiate(prefab, root);
        }

        /// <summary>
        /// The same lazy pattern repeats for each factory field below: each starts null and is set
        /// once, by the first read of its property.
        /// </summary>
        private BlockFactory _blockFactory;
        public BlockFactory BlockFactory
        {
            get
            {
                if (_blockFactory == null)
                {
                    _blockFactory = new BlockFactory();
                }

                return _blockFactory;
            }
        }

        private BuildingFactory _buildingFactory;
        public BuildingFactory BuildingFactory
        {
            get
            {
                if (_buildingFactory == null)
                {
                    _buildingFactory = new BuildingFactory();
                }

                return _buildingFactory;
            }
        }

        private BuildTimeUIFactory _buildTimeUIFactory;
        public BuildTimeUIFactory BuildTimeUIFactory
        {
            get
            {
                if (_buildTimeUIFactory == null)
                {
                    _buildTimeUIFactory = new BuildTimeUIFactory();
                }

                return _buildTimeUIFactory;
            }
        }

        private RabbitFactory _rabbitFactory;
        public RabbitFactory RabbitFactory
        {
            get
            {
                if (_rabbitFactory == null)
                {
                    _rabbitFactory = new RabbitFactory();
                }

                return _rabbitFactory;
            }
        }

        private VfxFactory _vfxFactory;
        public VfxFactory VfxFactory
        {
            get
            {
                if (_vfxFactory == null)
                {
                    _vfxFactory = new VfxFactory();
                }

                return _vfxFactory;
            }
        }

        private ItemFactory _itemFactory;
        public ItemFactory ItemFactory
        {
            get
            {
                if (_itemFactory == null)
                {
                    _itemFactory = new ItemFactory();
                }

                return _itemFactory;
            }
        }

        private CoinHintFactory _coinHintFactory;
        public CoinHintFactory CoinHintFactory
        {
            get
            {
                if (_coinHintFactory == null)
                {
                    _coinHintFactory = new CoinHintFactory();
                }

                return _coinHintFactory;
            }
        }

        private ProductHintFactory _productHintFactory;
        public ProductHintFactory ProductHintFactory
        {
            get
            {
                if (_productHintFactory == null)
                {
                    _productHintFactory = new ProductHintFactory();
                }

                return _productHintFactory;
            }
        }

        private DecorationFactory _decorationFactory;
        public DecorationFactory DecorationFactory
        {
            get
            {
                if (_decorationFactory == null)
                {
                    _decorationFactory = new DecorationFactory();
                }

                return _decorationFactory;
            }
        }

        private LackMatBubbleUIFactory _lackMatBubbleUIFactory;
        public LackMatBubbleUIFactory LackMatBubbleUIFactory
        {
            get
            {
                if (_lackMatBubbleUIFactory == null)
                {
                    _lackMatBubbleUIFactory = new LackMatBubbleUIFactory();
                }

                return _lackMatBubbleUIFactory;
            }
        }

        private ConstructionHintFactory _constructionHintFactory;
        public ConstructionHintFactory ConstructionHintFactory
        {
            get
            {
                if (_constructionHintFactory == null)
                {
                    _constructionHintFactory = new ConstructionHintFactory();
                }

                return _constructionHintFactory;
            }
        }

        private AudioFactory _audioFactory;
        public AudioFactory AudioFactory
        {
            get
            {
                if (_audioFactory == null)
                {
                    _audioFactory = new AudioFactory();
                }

                return _audioFactory;
            }
        }
    }
}
