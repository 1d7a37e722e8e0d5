document.documentElement.className = 'blue';
