/*
 * Builds a breadcrumb trail for a submenu node. NavigateToNode walks from the node up its Parent
 * chain, reverses the result into root-first order, and rebuilds one button per node from a
 * prefab. The buttons are spaced by multiples of an offset transform's position and get decreasing
 * depths, and the last one, the current node, is marked active. A button click is passed on
 * through ButtonPressedAction with that button's node, and invoking NavigateToNodeAction after
 * Awake rebuilds the trail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UINavigationTrailBar : MonoBehaviour 
{
	[SerializeField]
	private GameObject nextButtonPrefab;
	
	[SerializeField]
	private Transform nextButtonOffsetTransform;
	
	public Action<SubMenuNode> NavigateToNodeAction;
	
	public Action<SubMenuNode> ButtonPressedAction;
	
	/// <summary>
	/// The buttons from the last rebuild, in trail order; the list is created on the first rebuild
	/// and replaced on each later one.
	/// </summary>
	private IList<UINavigationTrailBarButton> menuButtons;
	
	private void Initialize()
	{
		NavigateToNodeAction += NavigateToNode;
	}
	
	private void VerifySerializedFields()
	{
		DebugUtils.Assert(nextButtonPrefab != null,
			"UINavigationTrailBar does not have its nextButtonPrefab set!");
		DebugUtils.Assert(nextButtonOffsetTransform != null,
			"UINavigationTrailBar does not have its offsetTransform set!");
	}
	
	void Awake()
	{
		Initialize();
	}
	
	public void NavigateToNode(SubMenuNode node)
	{
		// A null node leaves the current trail untouched.
		if (node == null)
		{
			return;
		}
		
		SubMenuNode parentNode = node.Parent;
		
		List<SubMenuNode> nodes = new List<SubMenuNode>();
		
		nodes.Add(node);
		
		while (parentNode != null)
		{
			nodes.Add(parentNode);
			
			parentNode = parentNode.Parent;
		}
		
		// Nodes are collected from the given node upward, so reversing puts the root first and the
		// given node last: node C under B under A gives A, B, C.
		nodes.Reverse();
		
		int numNodes = nodes.Count;
		
		string[] trailNames = new string[numNodes];
		
		for (int i = 0; i < nodes.Count; i++)
		{
			// Each button is later named and labelled with its submenu's Name.
			trailNames[i] = nodes[i].SubMenuScript.Name;
		}
		
		GenerateButtons(trailNames, nodes);
	}
	
	private void GenerateButtons(string[] menuNames, IList<SubMenuNode> nodes)
	{
		if (menuNames == null)
		{
			return;
		}
		
		// Old buttons are destroyed first; on the first call this only creates the list.
		DestroyButtons();
		
		int numMenuNames = menuNames.Length;
		
		for (int i = 0; i < numMenuNames; i++)
		{
			string menuName = menuNames[i];
			GameObject buttonObj = (GameObject) Instantiate(nextButtonPrefab);
			buttonObj.transform.parent = gameObject.transform;
			buttonObj.transform.localScale = Vector3.one;
			// Button i sits at (i + 1) times the offset position, so even the first button is one
			// step from the origin.
			buttonObj.transform.localPosition = nextButtonOffsetTransform.localPosition * (i + 1);
			
			UINavigationTrailBarButton uiScript = buttonObj.GetComponent<UINavigationTrailBarButton>();
			
			buttonObj.name = menuName;
			uiScript.ButtonPressedAction += NavButtonPressed;
			uiScript.TargetNode = nodes[i];
			uiScript.Label = menuName;
			// Depth -(i + 1) gives later buttons lower depth blocks: with n widgets per button,
			// button i uses depths from -(i + 1)*n upward.
			uiScript.SetDepth(-1 * (i + 1));
			
			// The last button stands for the node navigated to.
			if (i == numMenuNames - 1)
			{
				uiScript.SetActive(true);
			}
			
			menuButtons.Add(uiScript);
		}
		
		// When reached from NavigateToNode, the list holds at least the given node, so the last
		// index exists.
		menuButtons[menuButtons.Count-1].SetActive(true);
	}
	
	private void DestroyButtons()
	{
		if (menuButtons == null)
		{
			menuButtons = new List<UINavigationTrailBarButton>();
			return;
		}
		
		for (int i = 0; i < menuButtons.Count; i++)
		{
			UINavigationTrailBarButton uiScript = menuButtons[i];
			Destroy(uiScript.gameObject);
		}
		
		menuButtons = new List<UINavigationTrailBarButton>();
	}
	
	private void NavButtonPressed(SubMenuNode targetNode)
	{
		// Relays the clicked crumb's node to whoever assigned ButtonPressedAction.
		ButtonPressedAction(targetNode);
	}
	
}
