// Page side of the EVVIVIO extension. background.js injects it into a frame's isolated world
// before each call; it keeps the elements the robots found (an element id is an index into
// `els`, valid within its frame) and does the element work. Calls return a value or throw.
if (!self.evv) {
  const els = [];
  const reg = (el) => {
    let i = els.indexOf(el);
    if (i < 0) {
      i = els.length;
      els.push(el);
    }
    return i;
  };
  const get = (id) => {
    const el = els[id];
    if (!el || !el.isConnected) throw new Error('Element not found: ' + id);
    return el;
  };
  const xpathOf = (el, absolute) => {
    const steps = [];
    for (; el && el.nodeType === 1; el = el.parentNode) {
      if (!absolute && el.id) {
        steps.unshift(`//*[@id="${el.id}"]`);
        return steps.join('/');
      }
      let n = 1;
      for (let s = el.previousElementSibling; s; s = s.previousElementSibling) if (s.nodeName === el.nodeName) n++;
      steps.unshift(`${el.nodeName.toLowerCase()}[${n}]`);
    }
    return '/' + steps.join('/');
  };
  const find = (path, by) => {
    switch (by) {
      case 'CSS':
        return [...document.querySelectorAll(path)];
      case 'Text': {
        // The innermost elements whose whole text is the given text.
        const same = (e) => e.textContent.trim() === path.trim();
        return [...document.querySelectorAll('body *')].filter((e) => same(e) && ![...e.children].some(same));
      }
      case 'JS': {
        // background.js ran the expression in the page's world and marked what it returned.
        const marked = [...document.querySelectorAll('[data-evvivio-found]')];
        marked.forEach((e) => e.removeAttribute('data-evvivio-found'));
        return marked;
      }
      default: {
        const r = document.evaluate(path, document, null, XPathResult.ORDERED_NODE_SNAPSHOT_TYPE, null);
        const list = [];
        for (let i = 0; i < r.snapshotLength; i++) if (r.snapshotItem(i).nodeType === 1) list.push(r.snapshotItem(i));
        return list;
      }
    }
  };
  const setValue = (el, text) => {
    const proto = el instanceof HTMLTextAreaElement ? HTMLTextAreaElement.prototype : HTMLInputElement.prototype;
    Object.getOwnPropertyDescriptor(proto, 'value').set.call(el, text);
  };
  let catching = false;
  const onEvent = (e) => {
    if (!catching || !(e.target instanceof Element)) return;
    const el = e.target;
    // Text typed into a field is reported once committed (change), with the text as its keys.
    if (e.type === 'change' && !(el instanceof HTMLTextAreaElement || (el instanceof HTMLInputElement && !/^(checkbox|radio|file|range|color)$/.test(el.type)))) return;
    chrome.runtime.sendMessage({
      evvEvent: {
        eventType: e.type === 'click' ? 'ClickElement' : e.type === 'change' ? 'TypeIntoElement' : 'ElementFocus',
        url: location.href,
        elementId: el.id,
        elementClass: el.className && el.className.baseVal !== undefined ? el.className.baseVal : el.className,
        elementName: el.getAttribute('name') || el.nodeName.toLowerCase(),
        fullHtml: el.outerHTML,
        xPathToElement: xpathOf(el, false),
        absoluteXPathToElement: xpathOf(el, true),
        keys: el.value !== undefined ? String(el.value) : '',
      },
    });
  };
  self.evv = {
    find: (path, by, all) => {
      const found = find(path, by);
      if (all) return found.length ? Object.fromEntries(found.map((e, i) => [String(i), reg(e)])) : '-1';
      return found.length ? reg(found[0]) : -1;
    },
    readyState: () => document.readyState,
    html: () => document.documentElement.outerHTML,
    click: (id) => {
      const el = get(id);
      el.scrollIntoView({ block: 'center' });
      el.click();
      return 'complete';
    },
    highlight: (id, ms) => {
      const el = get(id);
      const old = el.style.outline;
      el.style.outline = '3px solid red';
      setTimeout(() => (el.style.outline = old), ms || 1000);
      return 'complete';
    },
    text: (id) => {
      const el = get(id);
      return { text: el instanceof HTMLInputElement || el instanceof HTMLTextAreaElement ? el.value : el.innerText ?? el.textContent };
    },
    property: (id, name) => {
      const el = get(id);
      const v = name in el ? el[name] : el.getAttribute(name);
      return { property: v === null || v === undefined ? null : typeof v === 'object' ? JSON.stringify(v) : String(v) };
    },
    sendKeys: (id, text) => {
      const el = get(id);
      el.focus();
      if (el instanceof HTMLInputElement || el instanceof HTMLTextAreaElement) setValue(el, el.value + text);
      else if (el.isContentEditable) el.textContent += text;
      else throw new Error('The element does not take text: ' + el.nodeName);
      el.dispatchEvent(new Event('input', { bubbles: true }));
      el.dispatchEvent(new Event('change', { bubbles: true }));
      return 'complete';
    },
    selectOption: (id) => {
      const el = get(id);
      if (!(el instanceof HTMLOptionElement)) throw new Error('The element is not an option: ' + el.nodeName);
      el.selected = true;
      el.parentElement.closest('select')?.dispatchEvent(new Event('change', { bubbles: true }));
      return 'complete';
    },
    children: (id) => [...get(id).children].map(reg),
    all: (id) => [...get(id).querySelectorAll('*')].map(reg),
    position: (id) => {
      const r = get(id).getBoundingClientRect();
      return {
        left: Math.round(window.screenX + r.left),
        top: Math.round(window.screenY + window.outerHeight - window.innerHeight + r.top),
        width: Math.round(r.width),
        height: Math.round(r.height),
      };
    },
    // Marks the element so a call in the page's own world can find it.
    mark: (id) => {
      get(id).setAttribute('data-evvivio-call', '');
      return true;
    },
    catchEvents: (on) => {
      if (on && !self.evvListening) {
        document.addEventListener('click', onEvent, true);
        document.addEventListener('focusin', onEvent, true);
        document.addEventListener('change', onEvent, true);
        self.evvListening = true;
      }
      catching = on;
      return true;
    },
  };
}
