/*
 * Keeps unique values in binary search tree order, with smaller values to the left and larger ones
 * to the right as decided by CompareTo. Each public operation hands the root to a recursive or
 * looping helper over BinaryNode. The recursive helpers return the new subtree root, so each
 * parent link is reassigned on the way back up. NodeCount is kept by hand: Insert adds one for
 * each created node, removals subtract one, and Clear resets it along with the root.
 */
using System;

namespace Zaltanix.Collections.Trees.BinaryTree
{
    // Implements a binary search tree as a linked structure.
    // Null nodes are not explicitly represented.
    // Inserting a duplicated item throws a DuplicateItemException.
    public class BinaryTree<T> where T : IComparable, IEquatable<T> {
        /// <summary>
        /// Null while the tree is empty; IsEmpty reads it directly.
        /// </summary>
        private BinaryNode<T> root;

        public void Insert(T data) {
            root = Insert(data, root);
        }

        public bool IsEmpty => root == null; 

        public int NodeCount { get; private set; }

        public BinaryTree() {
            root = null;
        }
        
        /// <summary>
        /// Lets FindMin, FindMax and Find return default(T) when the node is null, so for value
        /// types a missing result cannot be told apart from a stored default.
        /// </summary>
        private T ElementAt(BinaryNode<T> node) {
            return node != null ? node.data : default(T);
        }
        
        /// <summary>
        /// Plain node with its own type parameter; the tree always uses it as BinaryNode&lt;T&gt;,
        /// and an absent child is simply a null link.
        /// </summary>
        public class BinaryNode<T1> 
        {
            internal BinaryNode<T1> left;
            internal BinaryNode<T1> right;
           
            internal T1 data;
            
            internal BinaryNode(T1 data) {
                this.data = data;
            }
        }
        
        /// <summary>
        /// Descends by CompareTo and builds the new leaf where a null link is reached. A value
        /// comparing equal to a stored one throws before any link is reassigned, so a failed Insert
        /// leaves the tree and NodeCount untouched.
        /// </summary>
        protected BinaryNode<T> Insert(T data, BinaryNode<T> node) {
            if (node == null) {
                NodeCount++;
                node = new BinaryNode<T>(data);
            }
            else if (data.CompareTo(node.data) < 0) {
                node.left = Insert(data, node.left);
            }
            else if (data.CompareTo(node.data) > 0) {
                node.right = Insert(data, node.right);
            }
            else {
                throw new DuplicateItemException("Duplicated item " + data.ToString());

            }
            return node;
        } 

        public void Remove(T data) {
            root = Remove(data, root);
        }

        /// <summary>
        /// A value that is not present throws ItemNotFoundException once the search reaches a null
        /// link, and the nodes above it keep their links.
        /// </summary>
        protected BinaryNode<T> Remove(T data, BinaryNode<T> node) {
            if (node == null) {
                throw new ItemNotFoundException("Not found" + data.ToString());
            }

            if (data.CompareTo(node.data) < 0) { 
                node.left = Remove(data, node.left);
                
            }else
            if (data.CompareTo(node.data) > 0) { 
                node.right = Remove(data, node.right);
            }
            else
            if ((node.left != null) && (node.right != null)) {
                // Two children: the node keeps its place but takes the smallest value of its right
                // subtree, which RemoveMin then cuts out. Removing 5 from 5(3, 8(7, 9)) copies 7
                // into the top node and drops the old 7 leaf. The count drops only here, because
                // RemoveMin does not change it.
                NodeCount--; 
                node.data = FindMin(node.right).data;
                node.right = RemoveMin(node.right); 
            }
            else {
                NodeCount--;
                // Zero or one child: the node is replaced by that child, or by null for a leaf.
                node = ( node.left!= null ) ? node.left : node.right;
            }
            return node;
        }
        
        public T FindMin() {
            return ElementAt(FindMin(root));
        }

        protected BinaryNode<T> FindMin(BinaryNode<T> node) {
            if (node != null) { 
                while(node.left != null) {
                    node = node.left;                    
                }
            }
            return node; 
        }

        public void RemoveMin() {
            root = RemoveMin(root);
            NodeCount--;
        }
        /// <summary>
        /// Returns the subtree with its leftmost node unlinked and that node's right child in its
        /// place; it throws on an empty subtree and leaves NodeCount to the caller.
        /// </summary>
        protected BinaryNode<T> RemoveMin(BinaryNode<T> node) {
            if (node == null) {
                throw new ItemNotFoundException("Item Not found "+node);
            }
            if (node.left != null ) {
                node.left = RemoveMin(node.left); 
                return node;
            }
            return node.right;
        }

        public T FindMax() {
            return ElementAt(FindMax(root));
        }

        protected BinaryNode<T> FindMax(BinaryNode<T> node) {
            if (node != null) { 
                while(node.right != null) {
                    node = node.right;                    
                }
            }
            return node; 
        }

        public T Find(T data) {
            return ElementAt(Find(data, root));
        }

        /// <summary>
        /// Loops rather than recurses, and returns null when the value is absent.
        /// </summary>
        private BinaryNode<T> Find(T data, BinaryNode<T> node) {  
            while(node != null ) {
                if (data.CompareTo(node.data)<0) {
                    node = node.left;
                    
                }
                else if (data.CompareTo(node.data)>0) {
                    node = node.right;
                } 
                else return node;
            }
            return null;
        } 

        public void Clear() {
            NodeCount = 0;
            root = null;
        }

        public int Count() {
            return NodeCount; 
        }
    }
    internal class DuplicateItemException : Exception
    {
        public DuplicateItemException(string message) : base(message)
        {
        }
    }

    internal class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }
}
