/*
 * Sets up an observer pattern: a Subject keeps a list of Observers and Notify calls RaiseEvent on
 * each in attach order. Each ConcreteObserver pulls SubjectState from the ConcreteSubject it was
 * given and logs it, so the state must be set before Notify is called for the new value to show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


internal abstract class Subject {
	List<Observer> _observers = new List<Observer>();

	public void Attach(Observer observer) {
		_observers.Add(observer);
	}
	
	public void Detach(Observer observer) {
		// List.Remove drops only the first match, so an observer attached twice still gets one
		// notification per Notify call.
		_observers.Remove(observer);
	}
	
	public void Notify() {
		// Attaching or detaching from inside RaiseEvent changes the list during this foreach,
		// which makes the enumerator throw InvalidOperationException.
		foreach (Observer o in _observers) {
			o.RaiseEvent();
		}
	}
}

abstract class Observer {
	public abstract void RaiseEvent();
}

internal class ConcreteSubject : Subject {
	string _subjectState;
	
	public string SubjectState {
		get { return _subjectState; }
		set { _subjectState = value; }
	}
}

internal class ConcreteObserver : Observer {
	string _name;
	string _observerState;
	ConcreteSubject _subject;
	
	public ConcreteObserver(ConcreteSubject subject, string name) {
		this._subject = subject;
		this._name = name;
	}
	
	public  override void RaiseEvent() {
		this._observerState = _subject.SubjectState;
		Debug.Log("Observer " + this._name + "'s new state is " + this._observerState);
	}

	public ConcreteSubject Subject {
		get { return _subject; }
		set { _subject = value; }
	}
}
