/*
 * Attaches optional expansion-indicator handling to an UltraTree. SetTypicalOverride stores
 * default settings and, when ResetPlus is true, subscribes an AfterExpand handler. After any node
 * expands, each direct child without nodes that still shows an expansion indicator is expanded and
 * collapsed once. A flag blocks nested runs, since the handler's own Expanded changes can raise
 * AfterExpand again. IsLastLevel depends on these settings.
 */
using Infragistics.Win.UltraWinTree;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZvitClientInterface
{
    public class TreeController
    {
        // *********** COMPONENT MEMBER VARIABLES, ETC. *****************
        private UltraTree _ultraTree;

        public UltraTree Tree
        {
            get { return _ultraTree; }
            set { _ultraTree = value; }
        }

        // ***********************  CONSTRUCTOR  *************************
        public TreeController(UltraTree ultraTree)
        {
            // Only stores the tree; no handler is attached until SetTypicalOverride runs.
            Tree = ultraTree;
        }

        // ************************   METHODS   ***************************

        public void SetTypicalOverride()
        {
            SetTypicalOverride(new SettingStruct());
        }

        private void SetTypicalOverride(SettingStruct settings)
        {
            Settings = settings;
            // Unsubscribing first means repeated calls never attach the handler twice, and a later
            // call with ResetPlus false detaches it.
            Tree.AfterExpand -= ultraTree_AfterExpand;
            if (settings.ResetPlus) Tree.AfterExpand += ultraTree_AfterExpand;
        }

        private void ultraTree_AfterExpand(object sender, NodeEventArgs e)
        {
            // Guard against re-entry: expanding children below can fire AfterExpand recursively.
            if (_isResetChildExpansionIndicator == false)
            {
                _isResetChildExpansionIndicator = true;
                ResetChildExpansionIndicator(e.TreeNode);
                _isResetChildExpansionIndicator = false;
            }
        }

        private bool _isResetChildExpansionIndicator = false;

        private void ResetChildExpansionIndicator(UltraTreeNode treeNode)
        {
            Tree.SuspendLayout();

            bool is_expanded = treeNode.Expanded;
            // Collapsed nodes are expanded temporarily; the original state is restored after the
            // children are processed.
            if (is_expanded == false) treeNode.Expanded = true;

            if (treeNode.HasNodes)
            {
                foreach (UltraTreeNode node in treeNode.Nodes)
                {
                    // Only leaf-looking children that still show an indicator are toggled;
                    // children that already have nodes are left alone.
                    if (node.HasNodes == false && node.HasExpansionIndicator)
                    {
                        // Expanding and then collapsing leaves the child collapsed.
                        node.Expanded = true;
                        node.Expanded = false;
                    }
                }
            }

            treeNode.Expanded = is_expanded;

            // Paired with SuspendLayout above, so layout is deferred while nodes are toggled.
            Tree.ResumeLayout();
        }
        // *************************  PROPERTIES  ****************************


        public SettingStruct Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        private SettingStruct _settings;

        public class SettingStruct
        {
            public SettingStruct()
            { }

            public SettingStruct(bool resetPlus)
            {
                _resetPlus = resetPlus;
            }

            public bool ResetPlus
            {
                get { return _resetPlus; }
                private set { _resetPlus = value; }
            }

            /// <summary>
            /// Defaults to true, so the parameterless constructor, used by SetTypicalOverride,
            /// enables the handler.
            /// </summary>
            private bool _resetPlus = true;
        }


        /// <summary>
        /// Requires SetTypicalOverride to have run, since _settings is null until then. With
        /// ResetPlus true a node is treated as last level when it shows no expansion indicator;
        /// with ResetPlus false it throws.
        /// </summary>
        public bool IsLastLevel(UltraTreeNode node)
        {
            if (_settings.ResetPlus)
                return !node.HasExpansionIndicator;
            else
            {
                throw new Exception("Данное свойство работает только когда ResetPlus = true, т.к. пока уровень не распахнулся - не известно есть ли в нём подчинённые.");
            }
        }
    }
}
